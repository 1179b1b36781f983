using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro
{
    /// <summary>
    /// 方法注册方式
    /// </summary>
    public enum RegistMethodType
    {
        /// <summary>
        /// 从远程主机
        /// </summary>
        RemoteHost,
        /// <summary>
        /// 从本地文件
        /// </summary>
        LocalFile,
        /// <summary>
        /// 从CODE码
        /// </summary>
        LicenseCode
    }
}

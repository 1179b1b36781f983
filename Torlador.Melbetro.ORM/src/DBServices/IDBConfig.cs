using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库配置接口
    /// </summary>
    public interface IDBConfig
    {
        /// <summary>
        /// 数据库名
        /// </summary>
        string DbName { get; set; }
        /// <summary>
        /// 连接类型
        /// </summary>
        DatabaseType DbType { get; set; }
        /// <summary>
        /// 主机
        /// </summary>
        string Host { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        string Password { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        int Port { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        string User { get; set; }
   
      
    }
}

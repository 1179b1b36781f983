using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Controller配置
    /// </summary>
    internal class ControllerSetting : IControllerSetting
    {
        /// <summary>
        /// 路由
        /// </summary>
        public IControllerRoute Route { get; internal set; }
        /// <summary>
        /// 控制器安全等级
        /// </summary>
        public ApiAccessLevel AccessLevel { get; internal set; }
        /// <summary>
        /// 控制器访问范围
        /// </summary>
        public ApiAccessScope AccessScope { get; internal set; }
        /// <summary>
        /// 控制器API使用类型
        /// </summary>
        public ApiUsingType UsingType { get; internal set; }
    }
}

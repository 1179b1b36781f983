using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// The requesting app seen as a tenant app; StartTime and EndTime use the 180000 format.
    /// </summary>
    public interface IUnionApp : IRequestClientApp
    {
        /// <summary>
        /// 应用主键，全局唯一
        /// </summary>
        string UnionAppId { get; }

        /// <summary>
        /// 应用名
        /// </summary>
        string UnionAppName { get; }

        /// <summary>
        /// 应用类型
        /// </summary>
        ClientAppType UnionAppType { get; }

        /// <summary>
        /// 简称
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Logo地址
        /// </summary>
        string LogoUrl { get; }

        /// <summary>
        /// 是否关停
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// 开始时间
        ///格式：180000
        /// </summary>
        int StartTime { get; }

        /// <summary>
        /// 结束时间
        /// </summary>
        int EndTime { get; }
    }
}

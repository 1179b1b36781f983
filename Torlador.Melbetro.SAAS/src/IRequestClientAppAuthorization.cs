using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Per-app authorization; start and end times share the 180000 format of UnionApp.
    /// </summary>
    public interface IRequestClientAppAuthorization
    {
        /// <summary>
        /// 识别名
        /// </summary>
        string Key { get; set; }
        /// <summary>
        /// 商家编号
        /// </summary>
        long MerchId { get; set; }
        /// <summary>
        /// 商户应用ID
        /// </summary>
        string UnionAppId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        string AuthorizationType { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        string AuthorizationCode { get; set; }
        /// <summary>
        /// 接入权限级别
        /// </summary>
        ApiAccessLevel AccessLevel { get; set; }
        /// <summary>
        /// 授权编码值，域名
        /// </summary>
        string AuthAccessHost { get; }
        /// <summary>
        /// 开始时间
        ///格式：180000
        /// </summary>
        int StartTime { get; set; }
        /// <summary>
        /// 截至时间
        /// </summary>
        int EndTime { get; set; }

        /// <summary>
        /// 检查IP
        /// </summary>
        bool CheckIp { get; set; }

        /// <summary>
        /// IP列表
        /// </summary>
        string IpList { get; set; }

        /// <summary>
        /// 开启控制器权限
        /// </summary>
        bool CheckController { get; set; }

        /// <summary>
        /// 控制器权限列表，格式：{ControllerName}；
        /// </summary>
        string ApiAuthList { get; set; }

        /// <summary>
        /// 处理状态
        /// </summary>
        int ResultStatus { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        long LastUpdateTime { get; set; }
    }
}

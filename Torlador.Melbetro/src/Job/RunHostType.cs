namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 运行主机类型
    /// </summary>
    public enum RunHostType
    {
        /// <summary>
        /// 应用服务器
        /// </summary>
        DBServer = 0,
        /// <summary>
        /// 终端服务器
        /// </summary>
        ComputeServer = 1,
        // the hosts the SAAS job contracts (023 IJobSDKService/IJobSDKMerchClientService, 028 IJobSDKMerchClientService) default to:
        // one single host, a merchant's host, any host
        SINGLE = 2, Merch = 3, Any = 4,
    }
}

using Microsoft.AspNetCore.Http;

namespace Torlador.Melbetro.WebApi.Security
{
    /// <summary>
    /// APP鉴权结果
    /// </summary>
    public class AppAuthorizationCheckResult
    {
        /// <summary>
        /// 检查是否成功
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// 检查结果数据
        /// </summary>
        public object ResultData { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="success">是否检查成功</param>
        /// <param name="data">检查结果数据</param>
        public AppAuthorizationCheckResult(bool success, object data)
        {
            // Both values are fixed once built; private setters keep a check result from being
            // altered after the service returns it.
            Success = success;
            ResultData = data;
        }
    }

}

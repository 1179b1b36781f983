using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 请求参数注册服务
    /// </summary>
    public interface IArgumentsService : IService
    {
        /// <summary>
        /// 对参数进行验证
        /// </summary>
        /// <param name="actionDescriptor"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        ArgumentCheckResult Check(ControllerActionDescriptor actionDescriptor, string name, object? value);
    }
}

using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 响应结果，返回JSON字符串的结果类。
    /// </summary>
    public class JsonResult : JsonObject, IResponseResult
    {
    }
}

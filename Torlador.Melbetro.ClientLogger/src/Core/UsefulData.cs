using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// 有效数据：日志接口的成功结果(009 SuccessResult)，无数据
    /// </summary>
    public class UsefulData : SuccessResult
    {
        public UsefulData() : base(null)
        {
        }

        protected UsefulData(object data) : base(data)
        {
        }
    }

    /// <summary>
    /// 有效数据：日志接口的成功结果，带数据
    /// </summary>
    public class UsefulData<T> : UsefulData
    {
        public UsefulData(T data) : base(data)
        {
        }
    }
}

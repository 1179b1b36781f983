namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 工厂集合服务实现类型
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public class InnerServiceExecuteResult<TResult>
    {
        /// <summary>
        /// 默认实现服务结果
        /// </summary>
        public TResult Result { get; private set; }

        /// <summary>
        /// 是否中断工厂其他实现
        /// </summary>
        public bool Hangup { get; private set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="result"></param>
        /// <param name="hangup"></param>
        public InnerServiceExecuteResult(TResult result, bool hangup = false)
        {
            // Hangup defaults to false, so a result lets the factory's other implementations keep
            // running unless the caller explicitly asks to stop them.
            this.Result = result;
            this.Hangup = hangup;
        }
    }
}

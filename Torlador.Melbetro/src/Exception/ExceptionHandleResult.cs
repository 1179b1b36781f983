namespace Torlador.Melbetro.Exception
{
    public class ExceptionHandleResult
    {
        /// <summary>
        /// 返回代码是否需要挂起
        /// </summary>
        public bool HangUp { get; private set;}
        /// <summary>
        /// 数据
        /// </summary>
        public object? ReusltData { get; private set; }
        /// <summary>
        /// Data is stored as given; null is allowed.
        /// </summary>
        public ExceptionHandleResult(bool hangUp, object? data)
        {
            HangUp = hangUp;
            ReusltData = data;
        }

        // the form the System.Web layer (001) uses: no data
        public ExceptionHandleResult(bool hangUp) : this(hangUp, null) { }
    }
}

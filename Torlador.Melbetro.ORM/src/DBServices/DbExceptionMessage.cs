namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库异常消息
    /// </summary>
    public class DbExceptionMessage
    {
        /// <summary>
        /// 异常类型
        /// </summary>
        public DbExceptionType ExceptionType { get; private set; }
        /// <summary>
        /// 描述字符串
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// 数据库异常消息
        /// </summary>
        /// <param name="exceptionType">异常类型</param>
        /// <param name="message">描述字符串</param>
        public DbExceptionMessage(DbExceptionType exceptionType, string message)
        {
            // Both values are set only here; the message cannot be changed after construction.
            this.ExceptionType = exceptionType;
            this.Message = message;
        }
    }
}

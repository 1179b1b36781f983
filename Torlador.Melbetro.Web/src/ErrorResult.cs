namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// CGI失败时返回的数据结果对像
    /// </summary>
    public class ErrorResult : DataResult
    {
        /// <summary>
        /// 初始化Web错误返回数据实例
        /// </summary>
        /// <param name="msg">错误描述内容</param>
        /// <param name="code">错误处理代码（0表示没有处理任何故障，非零表示处理内容）</param>
        /// <param name="data">其他错误数据内容</param>
        public ErrorResult(int code, string msg, object data) : base(code.ToString(),false, msg, data)
        {
            
        }

        /// <summary>
        /// 初始化Web错误返回数据实例
        /// </summary>
        /// <param name="msg">错误描述内容</param>
        /// <param name="code">错误处理代码（0表示没有处理任何故障，非零表示处理内容）</param>
        /// <param name="data">其他错误数据内容</param>
        public ErrorResult(string code, string msg, object data) : base(code, false, msg, data)
        {

        }

    }
}

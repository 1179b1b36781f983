/*
 * Wraps a plain string as a service reply; ToString returns that string unchanged, including null.
 */
namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 字符串回参
    /// </summary>
    public class ResponseString : IResponseResult
    {
        public string ReturnValue { get; set; }
        public ResponseString(string value)
        {
            this.ReturnValue = value;
        }
        public override string ToString()
        {
            return this.ReturnValue;
        }
    }
}

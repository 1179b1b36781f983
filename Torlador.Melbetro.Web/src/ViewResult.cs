/*
 * Wraps an HTML string as a response result; ToString returns the string unchanged, and it can be
 * replaced after construction.
 */
using Torlador.Melbetro.Web.Core;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 视图结果
    /// </summary>
    public class ViewResult : IResponseResult
    {
        public string Html { get; set; }
        public ViewResult(string html)
        {
            Html = html;
        }

        public override string ToString()
        {
            return Html;
        }
    }
}

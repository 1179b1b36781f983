/*
<xml><return_code><![CDATA[SUCCESS]]></return_code><return_msg><![CDATA[OK]]></return_msg></xml>
 */
namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 代表调用返回结构为xml,且没有返还参数
    /// <code>
    /// <![CDATA[ 
    /// ret=<xml><return_code><![CDATA[SUCCESS]]></return_code><return_msg><![CDATA[OK]]></return_msg></xml>
    /// ]]>
    /// </code>
    /// </summary>
    public class ResponseXml : IResponseResult
    {
        /// <summary>
        /// ReturnCode fills return_code and ReturnMsg fills return_msg in the text that ToString
        /// builds.
        /// </summary>
        public string ReturnCode { get; set; }
        public string ReturnMsg { get; set; }
        public ResponseXml(string returnCode, string returnMsg)
        {
            this.ReturnCode = returnCode;
            this.ReturnMsg = returnMsg;
        }
        public override string ToString()
        {
            // Values are inserted without escaping, each inside its own CDATA section, and a null
            // value yields an empty section.
            return $"<xml><return_code><![CDATA[{this.ReturnCode}]]></return_code><return_msg><![CDATA[{this.ReturnMsg}]]></return_msg></xml>";
        }
    }
}

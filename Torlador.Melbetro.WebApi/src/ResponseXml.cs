/*
 * Renders a return code and message as a small XML document, placing each value unescaped inside a
 * CDATA section of its return_code or return_msg element.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class ResponseXml : IResponseResult
    {
        public string ReturnCode { get; set; }

        public string ReturnMsg { get; set; }

        public ResponseXml(string returnCode, string returnMsg)
        {
            ReturnCode = returnCode;
            ReturnMsg = returnMsg;
        }

        public override string ToString()
        {
            return $"<xml><return_code><![CDATA[{ReturnCode}]]></return_code><return_msg><![CDATA[{ReturnMsg}]]></return_msg></xml>";
        }
    }
}

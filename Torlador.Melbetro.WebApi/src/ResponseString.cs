/*
 * Wraps a ready-made string response; ToString returns that string exactly as stored, without
 * encoding or escaping.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class ResponseString : IResponseResult
    {
        public string ReturnValue { get; set; }

        public ResponseString(string value)
        {
            ReturnValue = value;
        }

        public override string ToString()
        {
            return ReturnValue;
        }
    }
}

/*
 * Describes an HTTP response with status code, content type, charset, cache max age, a no-response
 * flag and a byte body, with methods to append text, clear, and write it to an HttpContext.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IAgentHttpRequestResult
    {
        HttpStatusCode StatusCode { get; set; }
        string ContentType { get; set; }
        string Charset { get; set; }
        bool NoRespone { get; set; }
        TimeSpan CacheMaxAge { get; set; }
        byte[] ResponeBody { get; }
        void Clear();
        void AppendString(string data);
        Task WriteResponeAsync(HttpContext context);
    }
}

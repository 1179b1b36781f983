/*
 * Declares an asynchronous step that turns response data into a string, with the request's
 * HttpContext passed alongside.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IResponeEncryptService : IService
    {


        Task<string> ResponeEncryptAsync(HttpContext context, string responeData);
    }
}

/*
 * Declares a method that turns request data into a string, given the requesting host address and
 * an rsakey string.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IRequestDecryptService : IService
    {

        string RequestDecrypt(string requestHostAddress, string requestData, string rsakey);
    }
}

/*
 * Response contract whose only member redeclares ToString returning a string.
 */
namespace Torlador.Melbetro.WebApi.Core
{
    public interface IResponseResult
    {
        string ToString();
    }
    
}

/*
 * Declares the contract for creating an account from a WeChat user code and an action type.
 */
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.PelroLix.Core.Entities;

namespace Torlador.PelroLix.SDKServices
{
    public interface IAccountSDKService : IService
    {
        Task<NewAccountRespone> NewAccountForWechatAsync(string userCode, string actionType);

    }
}

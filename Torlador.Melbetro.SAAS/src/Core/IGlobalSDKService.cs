using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 提供客户端登录身份查询相关的方法的接口定义
    /// </summary>
    public interface IGlobalSDKService : IService
    {
        /// <summary>
        /// 根据OpenId获取用户信息
        /// </summary>
        /// <param name="merchKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMember> GetMember(string merchKey, string key);
        /// <summary>
        /// 根据 开放平台应用(unionAppId) 及 解密后的openId 获取用户信息
        /// （可同时summary帐号的登录状态是否还有效）
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <param name="openId"></param>
        /// <param name="once"></param>
        /// <param name="state"></param>
        /// <returns>正常返回 LoginResult.Code=200，否则返回错误码(400,401,403)</returns>        
        Task<LoginDataResult> GetMemberForLogin(string unionAppId, string openId, string once, string state);

        /// <summary>
        /// 根据OpenId获取商户信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMerchant> GetMerchant(string key);
        /// <summary>
        /// 根据解开放平台应用信息获取Merchant
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        Task<IMerchant> GetMerchant(IUnionApp app);

        /// <summary>
        /// 获取商户管理员用户信息
        /// </summary>
        /// <param name="merchKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMerchantUser> GetMerchantUser(string merchKey, string key);

        /// <summary>
        /// 根据 开放平台应用(unionAppId) 及 解密后的openId 开管理端员的用户信息
        /// (可同时summary帐号的登录状态是否还有效)
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <param name="openId"></param>
        /// <param name="once"></param>
        /// <param name="state"></param>
        /// <returns>正常返回 LoginResult.Code=200，否则返回错误码(400,401,403)</returns>
        Task<LoginDataResult> GetMerchantUserForLogin(string unionAppId, string openId, string once, string state);
    }
}

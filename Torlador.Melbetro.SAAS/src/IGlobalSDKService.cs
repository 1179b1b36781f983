using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 公共对象服务
    /// <para>如会员，商户相关的服务</para>
    /// </summary>
    public interface IGlobalSDKService : IService
    {
        /// <summary>
        /// 获取会员
        /// </summary>
        /// <param name="merchKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMember> GetMemberAsync(string merchKey, string key);

        /// <summary>
        /// 获取会员并进行自动登录
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <param name="openId"></param>
        /// <param name="once"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        Task<LoginDataResult> GetMemberForLoginAsync(string unionAppId,string openId, string once, string state);

        /// <summary>
        /// 获取商户基本信息对象
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMerchant> GetMerchantAsync(string key);


        /// <summary>
        /// 获取商户基本信息对象
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        Task<IMerchant> GetMerchantAsync(UnionApp.IUnionApp app);

        /// <summary>
        /// 获取商户用户
        /// </summary>
        /// <param name="merchKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IMerchantUser> GetMerchantUserAsync(string merchKey, string key);

        /// <summary>
        /// 拿到商户账户进行自动登录
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <param name="openId"></param>
        /// <param name="once"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        Task<LoginDataResult> GetMerchantUserForLoginAsync(string unionAppId, string openId, string once, string state);

    }
}

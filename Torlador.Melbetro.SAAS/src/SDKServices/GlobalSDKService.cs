/*
 * Retrieves members, merchants, merchant users and login data from SDK clients that are resolved
 * at run time by string key and invoked by method name. Each method resolves its client with
 * GetClientType, throws when the key is unregistered and calls InvokeSDKMethodAsync with
 * positional arguments. A non-null payload is mapped onto a local entity through CloneObject.
 * Failed calls are logged and turned into null, except in GetMemberForLoginAsync, which returns a
 * LoginDataResult carrying the failure message. The lookup methods are virtual, so a subclass can
 * replace one lookup and keep the rest.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.OAuth;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    /// 全局服务，用于实现一些业务平台的全局业务
    /// </summary>
    public class GlobalSDKService:SDKBaseService,IGlobalSDKService
    {
        /// <summary>
        /// One shared instance serves every caller; the class holds no fields of its own.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public GlobalSDKService()
        {
        }

        #region 获取会员
        /// <summary>
        /// 根据会员Key获取会员
        /// </summary>
        /// <param name="merchKey">商户Key</param>
        /// <param name="key">会员Key</param>
        public virtual async Task<IMember?> GetMemberAsync(string merchKey, string key)
        {
            // Both keys are required and are checked in order, so when both are empty the
            // exception names merchKey.
            if (string.IsNullOrEmpty(merchKey))
            {
                throw new ArgumentNullException(nameof(merchKey));
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            string clientKey = "Torlador.SDK.Global.MemberClient";
            string methodName = "GetMember";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { merchKey, key });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The member payload is mapped onto a new MemberInfo and returned as IMember.
            return CloneObject<IMember>(result.Result,new Entities.MemberInfo());
        }
        #endregion

        #region 获取商户

        /// <summary>
        /// 根据商户Key获取商户
        /// </summary>
        /// <param name="key">商户Key</param>
        public virtual async Task<IMerchant?> GetMerchantAsync(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Both merchant lookups and the merchant-user lookup share this merchant client key,
            // and each calls a different method on it.
            string clientKey = "Torlador.SDK.Global.MerchantClient";
            string methodName = "GetMerchant";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { key });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The merchant payload is mapped onto a new MerchantInfo and returned as IMerchant.
            return CloneObject<IMerchant>(result.Result,new Entities.MerchantInfo());
        }


        /// <summary>
        /// 根据轻应用获取商户
        /// </summary>
        /// <param name="app">轻应用</param>
        public virtual async Task<IMerchant?> GetMerchantAsync(Torlador.Melbetro.SAAS.UnionApp.IUnionApp app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            string clientKey = "Torlador.SDK.Global.MerchantClient";
            // This overload takes a union app object but sends only its UnionAppId, to a separate
            // client method on the same merchant client.
            string methodName = "GetMerchantByUnionApp";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // app itself is checked for null, but UnionAppId is not, so a null or empty id reaches
            // the client as it is.
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { app.UnionAppId });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            return CloneObject<IMerchant>(result.Result, new Entities.MerchantInfo());
        }

        /// <summary>
        /// 根据商户Key和用户Key获取商户用户
        /// </summary>
        /// <param name="merchKey">商户Key</param>
        /// <param name="key">商户用户Key</param>
        public virtual async Task<IMerchantUser?> GetMerchantUserAsync(string merchKey, string key)
        {
            if (string.IsNullOrEmpty(merchKey))
            {
                throw new ArgumentNullException(nameof(merchKey));
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            string clientKey = "Torlador.SDK.Global.MerchantClient";
            string methodName = "GetMerchantUser";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { merchKey, key });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The payload is mapped onto a new MerchantUserInfo and returned as IMerchantUser.
            return CloneObject<IMerchantUser>(result.Result,new Entities.MerchantUserInfo());
        }
        #endregion

        #region 登录数据
        /// <summary>
        /// 检查第三方应用授权登录数据
        /// </summary>
        /// <param name="unionAppId">轻应用Id</param>
        /// <param name="openId">微信OpenId</param>
        /// <param name="once">应用登录校验Key</param>
        /// <param name="state">应用防伪安全验证状态</param>
        public async Task<Entities.LoginDataResult?>GetMemberForLoginAsync(string unionAppId, string openId, string once, string state)
        {
            // No arguments are validated here; all four strings are forwarded as given, including
            // null or empty values.
            string clientKey = "Torlador.SDK.Global.MemberClient";
            string methodName = "GetMemberForLogin";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { unionAppId, openId, once, state });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                // A failed call still returns an object, with Success false and the invocation's
                // message, so callers can show the reason. A successful call with no payload
                // returns null instead.
                return new Entities.LoginDataResult() { Success = false,Message=result.Message};
            }
            if (result.Result == null)
            {
                return null;
            }
            return CloneObject<Entities.LoginDataResult>(result.Result, new Entities.LoginDataResult());
        }


        /// <summary>
        /// 检查第三方应用授权登录数据
        /// </summary>
        /// <param name="unionAppId">轻应用Id</param>
        /// <param name="openId">微信OpenId</param>
        /// <param name="once">应用登录校验Key</param>
        /// <param name="state">应用防伪安全验证状态</param>
        public async Task<Entities.LoginDataResult?> GetMerchantUserForLoginAsync(string unionAppId, string openId, string once, string state)
        {
            // Uses the merchant client rather than the member client, with the same four arguments
            // in the same order.
            string clientKey = "Torlador.SDK.Global.MerchantClient";
            string methodName = "GetMerchantUserForLogin";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { unionAppId, openId, once, state });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                // Unlike GetMemberForLoginAsync, a failed call here returns null. Callers handling
                // both login kinds must test for null as well as for Success false.
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            return CloneObject<Entities.LoginDataResult>(result.Result, new Entities.LoginDataResult());
        }
        #endregion
    }
}

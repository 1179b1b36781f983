/*
 * Abstract base for SAAS API controllers. It exposes the requesting union app and supplies a
 * DataOwner bound to this controller instance for model access checks. It also wraps the one-time
 * state code service so that codes can be issued and checked per channel. The language comes from
 * the current union app, or from the request's user languages when the app reports ANY.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Controllers
{
    /// <summary>
    /// SAAS 控制器基类
    /// </summary>
    /// <typeparam name="TTerminal">请求终端类型</typeparam>
    public abstract class SAASController<TTerminal> : Torlador.Melbetro.WebApi.Controller<TTerminal> where TTerminal : ISAASRequestTerminal
    {
        /// <summary>
        /// 获得当前请求应用
        /// </summary>
        public IUnionApp UnionApp
        {
            get;
            protected set;
        }

        private IDataOwner _dataOwner;
        protected override IDataOwner DataOwner => this._dataOwner;

        /// <summary>
        /// 初始化<see cref="SAASController{TTerminal}"/>的新实例
        /// </summary>
        public SAASController() : base()
        {
            // Created once per controller instance, so DataOwner.Check matches CURD attributes
            // against this controller's runtime type.
            this._dataOwner = new DataOwner(this);
        }

        /// <summary>
        /// Resolves the one-time state code service on every call and asks it for a code on the
        /// given channel, 6 characters by default; the literal arguments after codeLength are
        /// passed to the service unchanged.
        /// </summary>
        protected OnceStateCode GetStateCode(string channelName, int codeLength = 6)
        {
            var oscSrv = this.GetService<IOnceStateCodeService>();
            return oscSrv.GenerateStateCode(channelName, codeLength, 30, true, true, true);
        }

        /// <summary>
        /// Checks the once/state pair against the same channel name used in GetStateCode; callers
        /// can answer a false result with FailedStateCode.
        /// </summary>
        protected bool CheckStateCode(string channelName, string once, string state)
        {
            var oscSrv = this.GetService<IOnceStateCodeService>();
            return oscSrv.CheckStateCode(channelName, once, state, false);
        }

        protected DataResult FailedStateCode()
        {
            return this.ErrorResult(ResultCode.IllegalRequestStateError);
        }

        /// <summary>
        /// 获取真实的商户账户
        /// </summary>
        /// <param name="merchVNO"></param>
        /// <returns></returns>
        protected long GetRealMerchId(long merchVNO) => BaseSAASModel.GetRealMerchId(merchVNO);

        /// <summary>
        /// 获取真实的商户账户
        /// </summary>
        /// <param name="merchVKey"></param>
        /// <returns></returns>
        protected long GetRealMerchId(string merchVKey) => BaseSAASModel.GetRealMerchId(merchVKey);


        ///<inheritdoc/>
        protected async override Task<LangCode> GetLangAsync()
        {
            var lang = await this.GetCurrentUnionAppLangAsync();
            // ANY from the union app means the request's user languages decide; any other app
            // language overrides the request.
            if (lang == LangCode.ANY)
            {
                lang = this.HttpContext.GetUserLanguages();
            }
            return lang;
        }
    }
}

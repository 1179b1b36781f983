/*
 * Abstract base controller for SAAS pages. It builds the request terminal lazily, once per
 * controller instance, and attaches the current union app and merchant only when authorization is
 * checked. It wraps the one-time state code service: a code is generated for a channel, and
 * CheckStateCode later validates it for that same channel. Errors are sent to relative error and
 * not-found pages, and the language comes from the app setting or, failing that, from the request.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System.Web;

namespace Torlador.Melbetro.SAAS.Controllers
{
    public abstract class SAASController : BaseController
    {
        public IUnionApp UnionApp => this.GetCurrentUnionApp();

        private ISAASRequestTerminal? _terminal;
        protected virtual ISAASRequestTerminal? Terminal
        {
            get
            {
                return _terminal;
            }
            private set
            {
                _terminal = value;
            }
        }
        protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken = true, bool checkAuthorization = true) 
        {
            // Only the first call builds the terminal; later calls return the cached one and
            // ignore any new apiService, checkToken or checkAuthorization values.
            if (this.Terminal == null)
            {
                this.Terminal = new Entities.SAASRequestTerminal(apiService, base.GetClientInfo(), checkToken, checkAuthorization)
                {
                    FromUnionApp = checkAuthorization ? this.GetCurrentUnionApp() : null,
                    FromMerchant = checkAuthorization ? this.GetCurrentUnionAppMerchant() : null
                };
            }
            return this.Terminal;
        }

        /// <summary>
        /// 产生CSRF防御的一次性Code
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        protected OnceStateCode GetStateCode(string channelName)
        {
            return base.GetService<IOnceStateCodeService>()
                .GenerateStateCode(channelName, 30);
        }

        protected bool CheckStateCode(string channelName, string once, string state)
        {
            // The channel name must match the one passed to GetStateCode, or the check is made
            // against a different channel.
            return base.GetService<IOnceStateCodeService>()
                .CheckStateCode(channelName, once, state);
        }

        protected DataResult FailedStateCode()
        {
            // Use this as the response when CheckStateCode returns false.
            return this.ErrorResult(ResultCode.IllegalRequestStateError);
        }


        protected override ViewResult ViewResult<T>(T code, params string[] args)
        {
            return base.ViewResult(code, args);
        }

        /// <summary>
        /// 把错误导向到错误引导页
        /// </summary>
        protected virtual void RedirectError<T>(T code, params string[] args)
        {
            // Only code.ToString() is placed in the query, so a code whose text is Timeout gives
            // ../home/errorpage/?code=Timeout.
            this.RedirectUrl("../home/errorpage/?code="+code.ToString());
        }


        /// <summary>
        /// 把404错误导向到404引导页
        /// </summary>
        protected virtual void Redirect404(string url)
        {
            // Encoding keeps characters such as ? and & in the url inside the single page
            // parameter.
            this.RedirectUrl("../home/notfoundpage/?page="+HttpUtility.UrlEncode(url));
        }

        protected long GetRealMerchId(long merchVNO)
        {
            return BaseSAASModel.GetRealMerchId(merchVNO);
        }

        protected long GetRealMerchId(string merchVKey)
        {
            return BaseSAASModel.GetRealMerchId(merchVKey);
        }

        protected override LangCode GetLang()
        {
            LangCode lang = this.GetCurrentUnionAppLang();
            // Example: an app language of UnSet falls through to the request's languages, while
            // zh_CN set on the app is returned as is.
            if(lang==LangCode.UnSet)  //如果app的语言没有设置就按客户端语言判断
            {
                lang = this.HttpContext.GetUserLanguages();
            }
            return lang;
        }
    }
}

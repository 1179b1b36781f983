/*
 * Internal account operations that sit behind the adapter. They create accounts by login name,
 * WeChat ids, phone or email, and look them up by key, user name, email or phone. They also set
 * and check passwords for each client app, issue, fetch and check captchas and clear expired ones,
 * and keep per-app authorization records. GetCaptcha takes the same app, usage type, channel and
 * browser id that GenerateCaptcha receives.
 */
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Account.Core
{
    internal interface IAccountService : Torlador.Melbetro.Core.IService
    {
        IAccount NewAccount(IRequestClientApp unapp,string loginName, string pwd);
        void InitialAccountEncrypt(Models.Account account);
        int RemoveAccountEncrypt(Models.Account account);

        IAccount GetAccount(string key);
        IAccount GetAccountByUserName(string userName);
        IAccount GetAccountByEmail(string email);
        IAccount GetAccountByPhoneNumber(string phoneNumber);
        IAccount NewAccountFromWechat(IRequestClientApp unapp, string wxOpenId, string wxUnionId);

        IAccount NewAccountFromPhoneNumber(IRequestClientApp unapp,  string teleponeNo);

        IAccount NewAccountFromEmail(IRequestClientApp unapp, string email);

        void DeleteAccount(Models.Account account);

        void SetPassword(IRequestClientApp unapp, Torlador.Melbetro.Account.Models.Account account, string pwd,string salt = "");
        bool CheckPassword(IRequestClientApp unapp, IAccount account, string pwd);

        /// <summary>
        /// Takes both the usage type and the display format, along with channel, browser and IP
        /// details, and duration defaults to 90.
        /// </summary>
        string GenerateCaptcha(IRequestClientApp unapp, string user, CaptchaUsageType usageType, CaptchaShowFormat showFormat,
            ChannelType channelType, string channel, string browserId, string fromIp, int duration = 90);

        AccountCaptcha GetCaptcha(IRequestClientApp unapp, CaptchaUsageType usageType, string channel, string browserId);
        bool CheckCaptcha(AccountCaptcha captcha, string code, bool ignoreCase = true);

        int ClearExpiredCaptchas();

        string GetSysSalt(IRequestClientApp unapp);

        AccountAppAuth AccountAuthorize(IRequestClientApp unapp, IAccount account);

        AccountAppAuth GetAccountAuth(IRequestClientApp unapp, IAccount account);

        void DeleteAccountAuth(IRequestClientApp unapp, IAccount account);
    }
}

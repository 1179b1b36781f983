/*
 * Handles a login message for the authorize center. It resolves the sender's client app from its
 * decrypted authorization code and finds the account by user name, phone number or email. It then
 * checks the password or a stored captcha according to channel and method, and on success signs
 * the account in. The outcome always goes back as a UserLoginResultMessage in Mpk format while the
 * handle result itself reports true, so failures are carried only in the inner message's Success
 * and Message.
 */
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Messages;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Account.Handlers
{
    /// <summary>
    /// 登录
    /// </summary>
    public class UserLoginMessageHandler : BaseMessageHandlerService<UserLoginMessage>
    {
        public override Message.HostType HostType => Message.HostType.AuthorizeCenter;

        public override Melbetro.Core.IMonitorInfo GetMonitorInfo()
        {
            return new Melbetro.Core.MonitorInfo(this);
        }

        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, UserLoginMessage message, IMessageSendChannel sendChannel)
        {
            var adapterSrv = GetService<IAccountAdapterService>();
            var accountService = GetService<IAccountService>();
            var sessionService = GetService<IAccountSessionService>();
            var mapp = (MessageClientApplication)sendChannel.ToApplication;
            var authDc = adapterSrv.DecryptAuthorizationCode(mapp.AuthorizationCode);

            // The client app comes from the ClientId field of the decrypted code, so every
            // password check and captcha lookup below is made against the sending application.
            var unapp = await adapterSrv.GetClientAppAsync(authDc.Get<string>("ClientId"));

            bool success = true;
            string msg = "";
            string session = "";
            var account = accountService.GetAccountByUserName(message.UserName);

            if (!string.IsNullOrEmpty(message.UserName))
                account = accountService.GetAccountByUserName(message.UserName);

            // Each later non-empty field replaces the earlier match, so email outranks phone
            // number, which outranks user name; a message with both UserName and Email set is
            // looked up by email only.
            if (!string.IsNullOrEmpty(message.PhoneNumber))
                account = accountService.GetAccountByPhoneNumber(message.PhoneNumber);

            if (!string.IsNullOrEmpty(message.Email))
                account = accountService.GetAccountByEmail(message.Email);


            if (account == null)
            {
                msg = "Account Not Found";
                success = false;
            }
            // A negative status is refused even when the account exists; success then stays false
            // and no credential is checked, so a null account never reaches the switches below.
            if (account != null && account.Status < 0)
            {
                msg = "Account Status Error";
                success = false;
            }

            if (success)
            {
                CaptchaUsageType usageType = CaptchaUsageType.MemberUserLogin;
                // The session type picks which captcha usage the stored code must match; any type
                // not listed keeps member login.
                switch (message.SessionType)
                {
                    case SessionType.AdminSession: usageType = CaptchaUsageType.AdminUserLogin; break;
                    case SessionType.MerchantUserSession: usageType = CaptchaUsageType.MerchmantUserLogin; break;
                    case SessionType.MemberSession: break;
                }
                switch (message.ChannelType)
                {
                    case ChannelType.Default:
                        // The default channel accepts only a password, whatever Method says.
                        success = accountService.CheckPassword(unapp, account, message.Password);
                        break;
                    case ChannelType.PhoneNumber:
                        {
                            if (message.Method == LoginMethod.Password)
                                success = accountService.CheckPassword(unapp, account, message.Password);

                            else if (message.Method == LoginMethod.Captcha)
                            {
                                // The captcha is looked up by app, usage, phone number and host
                                // key, and counts only for the account's own phone number.
                                // CheckCaptcha is passed true.
                                var scap = accountService.GetCaptcha(unapp, usageType, message.PhoneNumber, message.HostKey);
                                success = account.PhoneNumber == message.PhoneNumber && accountService.CheckCaptcha(scap, message.Captcha, true);
                            }
                            else
                                success = false;
                        }
                        break;
                    case ChannelType.Email:
                        {
                            if (message.Method == LoginMethod.Password)
                                success = accountService.CheckPassword(unapp, account, message.Password);

                            else if (message.Method == LoginMethod.Captcha)
                            {
                                var acap = accountService.GetCaptcha(unapp, usageType, message.Email, message.HostKey);
                                success = accountService.CheckCaptcha(acap, message.Captcha, true);
                            }
                            else
                                success = false;
                        }
                        break;
                    default:
                        {
                            // Only here is a message text set; a failed password or captcha check
                            // returns an empty message.
                            msg = "不支持通道类型:" + message.ChannelType.ToString();
                            success = false;
                        }
                        break;
                }
            }

            if (success)
            {
                // The sign-in gets the sender's IP both inside a fresh RequestClientInfo and as
                // its own argument, together with the browser id from the message.
                var loginResult = await sessionService.SignIn(unapp, account, message.SessionType, 30, new RequestClientInfo { ClientIp = mapp.FromIp }, mapp.FromIp, message.BrowserId);
                if (loginResult != null)
                {
                    // A null or unsuccessful sign-in leaves the token empty but does not change
                    // success.
                    if (loginResult.Success)
                        session = loginResult.Data.ObjectKey;
                }
            }

            // User name and code come from whichever account was found, even on failure, and fall
            // back to empty strings when none was.
            return new MessageHandleResult<UserLoginMessage>(true, "", new MessageEntity
                (
                    new UserLoginResultMessage(success, msg)
                    {
                        UserName = account?.LoginName ?? "",
                        UserCode = account?.UnionCode ?? "",
                        AvatarUrl = "",
                        /// 会话标识
                        SessionToken = session,
                    }, MessageFromHostType.AuthorizeCenter, BodyFormatType.Mpk

                ));
        }
    }
}

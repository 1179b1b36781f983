/*
 * Names the operation a captcha guards: one of three login kinds, binding a phone or email, or
 * uploading a public key.
 */
namespace Torlador.Melbetro.Account.Core
{
    public enum CaptchaUsageType
    {
        MemberUserLogin = 0,
        MerchmantUserLogin = 1,
        AdminUserLogin = 2,
        BindPhoneNumber = 3,
        BindEmail = 4,
        UploadPublicKey = 5
    }
}

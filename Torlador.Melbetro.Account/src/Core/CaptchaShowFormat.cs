/*
 * Two ways a generated captcha can be presented: as raw text or as an image.
 */
namespace Torlador.Melbetro.Account.Core
{
    internal enum CaptchaShowFormat
    {
        Raw = 0,
        Image = 1
    }
}

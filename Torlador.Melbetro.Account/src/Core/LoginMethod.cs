/*
 * How a login is proven: by password (0) or by captcha (1).
 */
namespace Torlador.Melbetro.Account.Core
{
    public enum LoginMethod
    {
        Password = 0,
        Captcha = 1
    }
}

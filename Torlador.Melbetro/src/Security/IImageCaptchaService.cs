/*
 * Renders code as image bytes, 120 by 40 pixels at font size 24 by default.
 */
namespace Torlador.Melbetro.Security;

public interface IImageCaptchaService : Core.IService
{
    byte[] CreateValidateGraphic(string code,
        int width = 120, int height = 40, int fontSize = 24);
}

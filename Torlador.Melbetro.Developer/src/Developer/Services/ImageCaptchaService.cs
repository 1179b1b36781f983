using SkiaSharp;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Security;

namespace Torlador.Melbetro.Developer.Services
{
    /// <summary>
    /// 图片验证码：白底上画干扰线、干扰点和验证码字符（颜色与位置随机），输出PNG
    /// </summary>
    internal class ImageCaptchaService : BaseService, IImageCaptchaService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public ImageCaptchaService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public byte[] CreateValidateGraphic(string code, int width = 120, int height = 40, int fontSize = 24)
        {
            var random = new Random();
            using var bitmap = new SKBitmap(width, height);
            using var canvas = new SKCanvas(bitmap);
            canvas.Clear(SKColors.White);
            using var paint = new SKPaint { IsAntialias = true, StrokeWidth = 1 };
            for (int i = 0; i < 6; i++)
            {
                paint.Color = new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
                canvas.DrawLine(random.Next(width), random.Next(height), random.Next(width), random.Next(height), paint);
            }
            for (int i = 0; i < width * height / 20; i++)
            {
                paint.Color = new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
                canvas.DrawPoint(random.Next(width), random.Next(height), paint);
            }
            using var font = new SKFont(SKTypeface.Default, fontSize);
            float step = (float)width / (code.Length + 1);
            for (int i = 0; i < code.Length; i++)
            {
                paint.Color = new SKColor((byte)random.Next(160), (byte)random.Next(160), (byte)random.Next(160));
                float y = (height + fontSize) / 2f - 4 + random.Next(-3, 4);
                canvas.DrawText(code[i].ToString(), step * (i + 1) - fontSize / 4f, y, SKTextAlign.Left, font, paint);
            }
            using var image = SKImage.FromBitmap(bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}

/*
 * Declares image storage: uploading a merchant's mini-program code stream, and resolving a stored
 * key to a URL.
 */
using System.IO;

using Torlador.Melbetro.Core;

namespace Torlador.Ladder.Wechat.Core
{
    public interface IImageService : IService
    {
        string GetImageUrl(string path);
        string UploadWxAppCode(int merchId, Stream stream, string contentType = "image/jpeg");
    }
}

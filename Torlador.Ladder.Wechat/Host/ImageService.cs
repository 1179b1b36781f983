using System;
using System.IO;
using Torlador.Ladder.Wechat.Core;

namespace Torlador.Ladder.Wechat.Host
{
    /// <summary>
    /// The program's image store for the plug-in (IImageService): images are files under a folder the site serves, the
    /// key of an image is its path below that folder and its URL the site's path to it.
    /// </summary>
    public class ImageService : BaseService, IImageService
    {
        private readonly string folder, urlPath;

        /// <param name="folder">the folder the images are written to</param>
        /// <param name="urlPath">the site's path of that folder, e.g. /upload</param>
        public ImageService(string folder, string urlPath) : base(false)
        {
            this.folder = folder;
            this.urlPath = urlPath;
        }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public string GetImageUrl(string path) => urlPath.TrimEnd('/') + "/" + path;

        /// <summary>
        /// Writes a mini program code of a merchant to wxappcode/{merchId}/ and gives its key.
        /// </summary>
        public string UploadWxAppCode(int merchId, Stream stream, string contentType = "image/jpeg")
        {
            string key = $"wxappcode/{merchId}/{Guid.NewGuid():N}.{contentType.Substring(contentType.IndexOf('/') + 1)}";
            string file = Path.Combine(folder, key.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (var target = File.Create(file))
            {
                stream.CopyTo(target);
            }
            return key;
        }
    }
}

/*
 * Describes a property that holds a file: the media family, the specific file type inside it, a
 * content type of the form media/type, and the accepted types joined into one comma-separated
 * string. Each typed constructor fills the same five members in the same way and differs only in
 * the enum it takes. The parameterless constructor accepts every media type and leaves Text,
 * ContentType and AcceptTypes null and FileType at zero.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;
using System.Linq;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FileFieldAttribute : Attribute
    {
        public string Text { get; set; }
        public string ContentType { get; private set; }
        public FileMediaType MediaType { get; private set; }

        /// <summary>
        /// The chosen enum member stored as a plain int, so it can only be read correctly together
        /// with MediaType.
        /// </summary>
        public int FileType { get; private set; }
        public string AcceptTypes { get; private set; }

        public FileFieldAttribute() {
            MediaType = FileMediaType.All;
        }

        public FileFieldAttribute(ImageFileType imageFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Image;
            FileType = (int)imageFileType;
            // Built from the enum names as they are, not lowercased: the media part is the
            // FileMediaType name, such as "Image", followed by "/" and the name of the given file
            // type member.
            ContentType = $"{MediaType}/{imageFileType}";
            // If no acceptTypes are passed, params supplies an empty array and the result is the
            // empty string. Passing ("a", "b") gives "a,b". Passing an explicit null array makes
            // string.Join throw ArgumentNullException.
            AcceptTypes = string.Join(',', acceptTypes);
        }

        public FileFieldAttribute(TextFileType textFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Text;
            FileType = (int)textFileType;
            ContentType = $"{MediaType}/{textFileType}";
            AcceptTypes = string.Join(',', acceptTypes);
        }

        public FileFieldAttribute(MessageFileType msgFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Message;
            FileType = (int)msgFileType;
            ContentType = $"{MediaType}/{msgFileType}";
            AcceptTypes = string.Join(',', acceptTypes);
        }

        public FileFieldAttribute(VideoFileType videoFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Video;
            FileType = (int)videoFileType;
            ContentType = $"{MediaType}/{videoFileType}";
            AcceptTypes = string.Join(',', acceptTypes);
        }
        public FileFieldAttribute(AudioFileType audioFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Audio;
            FileType = (int)audioFileType;
            ContentType = $"{MediaType}/{audioFileType}";
            AcceptTypes = string.Join(',', acceptTypes);
        }

        public FileFieldAttribute(ApplicationFileType appFileType, string text = null, params string[] acceptTypes)
        {
            Text = text;
            MediaType = FileMediaType.Application;
            FileType = (int)appFileType;
            ContentType = $"{MediaType}/{appFileType}";
            AcceptTypes = string.Join(',', acceptTypes);
        }
    }
}

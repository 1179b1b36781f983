/*
 * Wraps an object fetched from storage as a content stream with its content type and a status
 * string.
 */
using System.IO;
using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.Melbetro.SAAS.Entities
{
    class OssObject : IOssObject
    {
        public string ContentType { get; set; }
        /// <summary>
        /// Starts true even with the parameterless constructor, so an instance reports the object
        /// as present unless ObjectExists is set to false.
        /// </summary>
        public bool ObjectExists { get; set; } = true;
        public Stream Content { get;set; }
        public string ResponeStatus { get; set; }
        
        public OssObject()
        {
        }

        public  OssObject(Stream content,string contentType)
        {
            this.Content = content;
            this.ContentType = contentType;
            this.ObjectExists = true;
        }
    }
}

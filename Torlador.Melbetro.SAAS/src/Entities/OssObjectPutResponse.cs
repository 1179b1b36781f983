/*
 * Reports an uploaded object: its object and storage keys, MD5 string, file type and name, and
 * size as a long.
 */
using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.Melbetro.SAAS.Entities
{
    public class OssObjectPutResponse : IOssObjectPutResponse
    {
        public string ObjKey { get; set; }
        public string OssKey { get; set; }
        public string OssMd5 { get; set; }
        public string FileType { get; set; }//对应文档类型
        public string FileName { get; set; }
        public long Size { get; set; }
    }
}

/*
 * Mutable upload result: object key, storage key, MD5, file type, file name and size.
 */
namespace Torlador.Melbetro.SAAS.OSS
{
    public interface IOssObjectPutResponse
    {
        string ObjKey { get; set; }
        string OssKey { get; set; }
        string OssMd5 { get; set; }
        string FileType { get; set; }
        string FileName { get; set; }
        long Size { get; set; }
    }
}

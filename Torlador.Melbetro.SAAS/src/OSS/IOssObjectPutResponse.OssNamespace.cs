namespace Torlador.Melbetro.SAAS.Oss
{
    /// <summary>
    /// Result of an upload; the Alibaba service returns only OssKey from it.
    /// </summary>
    public interface IOssObjectPutResponse
    {
        /// <summary>
        /// 存储桶对象的Key
        /// </summary>
        public string ObjKey { get; set; }
        /// <summary>
        /// oss上的文件对象Key
        /// </summary>
        public string OssKey{ get; set; }
        /// <summary>
        /// oss上的文件对象Md5
        /// </summary>
        public string OssMd5 { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        ///文件大小
        /// </summary>
        public long Size { get; set; }
    }
}

/*
 * Reads a stream into a byte array and then rewinds the stream to its start.
 */
namespace Torlador.Melbetro.WebApi.Extensions
{
    /// <summary>
    /// Stream流操作扩展
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// 转为字节数组
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this System.IO.Stream stream)
        {
            // stream.Length needs a seekable stream. Reading starts at the current position, so
            // bytes before it are not included.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            // 设置当前流的位置为流的开始 
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return bytes;
        }
    }
}

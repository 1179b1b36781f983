using System.Data;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 序列化辅助接口
    /// </summary>
    public interface ISerializeHelper:Core.IService
    {
        /// <summary>
        /// Serialize and Deserialize name no format; the implementation decides which one they use.
        /// </summary>
        string Serialize<T>(T obj);
        T Deserialize<T>(string str);
        /// <summary>
        /// Takes a file path, not XML text, despite the name of the parameter's content.
        /// </summary>
        DataSet DeserializeDataSet(string xmlFile);
        T DeserializeFile<T>(string file);
        /// <summary>
        /// 将Json数据格式反序列化为指定对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns>指定对象</returns>
        T DeserializeJson<T>(string json);
        /// <summary>
        /// PHP counterpart of DeserializeJson; the string must be in the PHP serialization format,
        /// not JSON.
        /// </summary>
        T DeserializePhp<T>(string str);
        /// <summary>
        /// 反序列化XML流
        /// </summary>
        /// <param name="xmlStream">文件流</param>
        /// <returns></returns>
        T DeserializeXml<T>(System.IO.Stream xmlStream);
        /// <summary>
        /// 反序列化XML文件
        /// </summary>
        /// <param name="xmlFile">xml文件</param>
        /// <returns></returns>
        T DeserializeXml<T>(string xmlFile);
        /// <summary>
        /// 将对象数据序列化为文本保存文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="obj"></param>
        void SerializeFile<T>(string file, T obj);
        /// <summary>
        /// 序列化为Json格式文本
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        string SerializeJson<T>(T data);
        /// <summary>
        /// Output is meant to be read back by DeserializePhp, so the two must stay symmetric.
        /// </summary>
        string SerializePhp<T>(T data);
        /// <summary>
        /// XML序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="savefile"></param>
        /// <param name="obj"></param>
        void SerializeXml<T>(string savefile, T obj);
    }
}

/*
 * Converts objects to and from PHP-serialized strings, DataContract JSON, Base64-wrapped
 * BinaryFormatter data, binary files, XML files or streams, and DataSet XML. Each method builds
 * its own serializer and stream, and the class has no fields, so calls share no state and need no
 * particular order. Serialize passes failures to an ExceptionHook through Submit and then returns
 * null. Deserialize and SerializeXml pass their failures to the hook's Throw, and the other
 * methods let exceptions propagate.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 序列化、反序列化帮助类
    /// </summary>
    [MyClass("序列化处理类", MyClassAttribute.ClassType.Helper, MyClassAttribute.UsingMode.Manual)]
    public class SerializeHelper : BaseService, ISerializeHelper
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public SerializeHelper() : base(false)
        {
        }

        #region PHP序列化--


        /// <summary>
        /// 序列化Php字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public string SerializePhp<T>(T data)
        {
            // A new PHPSerializer is created for each call. The ! operator only suppresses the
            // nullable warning and does not check data.
            return new PHPSerializer().Serialize(data!);
        }

        /// <summary>
        /// 反序列化Php字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public T DeserializePhp<T>(string str)
        {
            // The cast to T throws InvalidCastException when the deserialized value is of a
            // different type.
            return (T)new PHPSerializer().Deserialize(str);
        }

        #endregion PHP序列化--

        #region JSON序列化和反序列化

        /// <summary>
        /// Json序列化
        /// </summary>
        public string SerializeJson<T>(T data)
        {
            // The serializer is built on the runtime type of data, not on T. A derived instance
            // passed as its base type is therefore written with the derived contract.
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(data.GetType());
            MemoryStream stream = new MemoryStream();
            dataContractJsonSerializer.WriteObject(stream, data);
            // The stream must be rewound because WriteObject leaves the position at the end;
            // without the rewind, ReadToEnd would return an empty string.
            stream.Position = 0;
            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
            string result = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();

            return result;
        }

        /// <summary>
        /// Json反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public T DeserializeJson<T>(string json)
        {
            Type t = typeof(T);
            T jsonObject = default;
            // The string is read as UTF-16 bytes, and the serializer is keyed to typeof(T) rather
            // than to a runtime type as in SerializeJson.
            using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                jsonObject = (T)new DataContractJsonSerializer(t).ReadObject(ms);
            }

            return jsonObject;
        }

        #endregion JSON序列化和反序列化

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Serialize<T>(T obj)
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                formatter.Serialize(ms, obj);
                ms.Position = 0;

                // After the rewind, the whole stream is copied into an array sized to its length
                // and Base64-encoded, which is the form Deserialize expects.
                byte[] bytes = new byte[ms.Length];
                ms.Read(bytes, 0, bytes.Length);
                ms.Flush();
                ms.Close();

                return Convert.ToBase64String(bytes);
            }
            catch (System.Exception e)
            {
                // Failures are logged through the hook with CommitAndError. Execution then reaches
                // the return below, so callers get null instead of an exception.
                new ExceptionHook<MetaCodes>(MetaCodes.SerializeFailed, e.ToString())
                    .Submit(OperationType.CommitAndError, LogSource.Operation);
            }

            return null;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public T Deserialize<T>(string str)
        {
            T obj = default;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                // The input must be valid Base64. A decoding error is caught below along with
                // formatter errors and passed to the hook's Throw, and obj stays at default if
                // that call returns.
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(str));

                obj = (T)formatter.Deserialize(ms);
                ms.Flush();
                ms.Close();
            }
            catch (System.Exception e)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.DeserializeFailed, e.ToString()).Throw(LogSource.Operation);
            }

            return obj;
        }

        public void SerializeFile<T>(string file, T obj)
        {
            // FileMode.Create replaces an existing file or creates a new one. The finally block
            // closes it even when serialization throws.
            FileStream fs = new FileStream(file, FileMode.Create);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fs, obj);
            }
            finally
            {
                fs.Close();
            }
        }

        public T DeserializeFile<T>(string file)
        {
            // OpenOrCreate creates an empty file when the path is missing, and FileShare.Read lets
            // other readers open the file while this stream holds it.
            FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            T obj = default;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                obj = (T)formatter.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }

            return obj;
        }

        public void SerializeXml<T>(string savefile, T obj)
        {
            Type t = typeof(T);

            FileStream fs = new FileStream(savefile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

            XmlSerializer serializer = new XmlSerializer(t);
            try
            {
                // XmlSerializer reports failures as InvalidOperationException, for example when
                // obj is a subtype of T the serializer was not told about. These go to the hook's
                // Throw, and the finally block closes the file either way.
                serializer.Serialize(fs, obj);
            }
            catch (InvalidOperationException e)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.SerializeXmlFailed, e.ToString()).Throw(LogSource.Operation);
            }
            finally
            {
                fs.Close();
            }
        }

        public T DeserializeXml<T>(string xmlFile)
        {
            Type t = typeof(T);
            T instance = default;

            XmlSerializer serializer = new XmlSerializer(t);
            // FileMode.Open requires the file to exist; a missing path raises
            // FileNotFoundException before the serializer runs.
            using (FileStream fileStream = new FileStream(xmlFile, FileMode.Open, FileAccess.Read))
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                try
                {
                    instance = (T)serializer.Deserialize(fileStream);
                }
                finally
                {
                    fileStream.Close();
                }
            }

            return instance;
        }

        public T DeserializeXml<T>(Stream xmlStream)
        {
            var serializer = new XmlSerializer(typeof(T));

            // Reads from the stream's current position and leaves the stream open, so disposing it
            // is up to the caller.
            return (T)serializer.Deserialize(xmlStream);
        }

        /// <summary>
        /// 反序列化数据集
        /// </summary>
        /// <param name="xmlFile"></param>
        public DataSet DeserializeDataSet(string xmlFile)
        {
            DataSet set = new DataSet();

            // ReadXml treats the argument as a file path and loads any inline schema along with
            // the data. When there is no schema, tables and columns are inferred from the data.
            set.ReadXml(xmlFile);

            return set;
        }

        /// <summary>
        /// 钩子。
        /// </summary>
        /// <returns></returns>
        public override IMonitorInfo GetMonitorInfo()
        {
            // Returning null reports no monitoring data for this service.
            return null;
        }
    }
}

/*
 * Uploads objects to Aliyun OSS buckets from local files, streams and strings, and also holds two
 * helpers for MD5 digests and stream copying. The static factory builds each instance, which keeps
 * the key ID, secret and endpoint, creates one OssClient that most uploads share, and gets a log
 * service from the services container. Each upload opens a log capture, wraps the service call in
 * a try that logs OssException details or any other exception message, and then commits the
 * capture. Failures inside that try do not reach the caller. The MD5 variants attach a content
 * digest as metadata so that the service can check the body it receives. The async variant blocks
 * on a shared AutoResetEvent until its callback signals that the upload has ended.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Aliyun.OSS.Util;
using Torlador.Melbetro;
using Torlador.Melbetro.Log;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Torlador.Melbetro.Ladder.Aliyun
{
    public class Oss
    {
        /// <summary>
        /// Resolved once in the constructor and shared by every method; each upload brackets its
        /// work in BeginCapture and CommitCapture on it.
        /// </summary>
        ILogService logService;
        /// <summary>
        /// The constructor is private, so this factory is the only way to get an instance; the
        /// arguments are passed on unchecked.
        /// </summary>
        public static Oss New(string accessKeyId, string accessKeySecret, string endpoint)
        {
            return new Oss(accessKeyId, accessKeySecret, endpoint);
        }
        /// <summary>
        /// OSS授权ID
        /// </summary>
        public string AccessKeyId { get; private set; }
        /// <summary>
        /// OSS授权密钥
        /// </summary>
        public string AccessKeySecret { get; private set; }
        /// <summary>
        /// OSS节点地址
        /// </summary>
        public string EndPoint { get; private set; }

        /// <summary>
        /// Used by every upload except PutObjectFromFileWithTimeout, which builds its own client
        /// with a custom configuration.
        /// </summary>
        OssClient client;
        /// <summary>
        /// Starts unsignaled; AsyncPutObject waits on it and PutObjectCallback sets it, and
        /// auto-reset makes the next wait block again.
        /// </summary>
        AutoResetEvent _event = new AutoResetEvent(false);


        /// <summary>
        /// Used only by GetMd5Hash and reused across calls; each call's TransformFinalBlock ends
        /// one hash before the next begins.
        /// </summary>
        System.Security.Cryptography.HashAlgorithm hashAlgorithm = new System.Security.Cryptography.MD5CryptoServiceProvider();
        private Oss(string accessKeyId, string accessKeySecret, string endpoint)
        {
            this.AccessKeyId = accessKeyId;
            this.AccessKeySecret = accessKeySecret;
            this.EndPoint = endpoint;
            client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            // A console logger at the Error level is passed to GetService along with the requested
            // ILogService type.
            this.logService = ServicesContainer.GetService<ILogService>(new ConsoleLogService(LogLevelTypes.Error));

        }

        #region 关于文件的操作
        /// <summary>
        /// Uploads the local file at fileName under key. The SDK result is discarded, so a caller
        /// gets no sign of success and failures show up only in the log.
        /// </summary>
        public void PutObjectFromFile(string bucketName, string key, string fileName)
        {
            logService.BeginCapture();
            try
            {
                var result = client.PutObject(bucketName, key, fileName);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }



        /// <summary>
        /// OSS文件流保存
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="fileStream"></param>
        public void PutObjectFromFile(string bucketName, string key, Stream fileStream)
        {
            // The stream is checked before a capture is opened, so a rejected argument throws
            // without touching the log. Length requires a seekable stream.
            Stream stream = fileStream;
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException("stream", "不允许为null，且长度不允许为0。");
            }
            // Rewinds so that the whole content is sent even if the caller has just written to or
            // read from the stream.
            stream.Position = 0;
            logService.BeginCapture();
            try
            {
                var result = client.PutObject(bucketName, key, fileStream);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }



        /// <summary>
        /// 上传文件获取md5值
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public string GetMd5(Stream stream)
        {
            // Same guard as the upload methods; unlike them, this method does not rewind the
            // stream before hashing.
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException("stream", "不允许为null，且长度不允许为0。");
            }
            return OssUtils.ComputeContentMd5(stream, stream.Length);
        }

        /// <summary>
        /// 上传文件，返回path
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="contentType"></param>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        public string PutObject(string bucketName, string path, string fileName, string contentType, Stream fileStream)
        {
            logService.BeginCapture();
            // The file name is required because it becomes the last segment of the object key.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "不允许为null，且长度不允许为0。");
            }
            Stream stream = fileStream;
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException("stream", "不允许为null，且长度不允许为0。");
            }
            // Rewinds so that the full content is uploaded regardless of where the caller left the
            // position.
            stream.Position = 0;
            // Trims slashes from both ends of path and joins it to the file name, e.g. path
            // "/img/a/" and fileName "x" give "img/a/x". A null path throws here.
            string objectKey = path.Trim('/') + "/" + fileName;

            try
            {
                // Appends the text after the last slash of contentType as an extension:
                // "image/png" gives "img/a/x.png". With no slash, LastIndexOf is -1 and the whole
                // type is used. A null contentType throws and falls to the catch.
                objectKey = objectKey + "." + contentType.Substring(contentType.LastIndexOf("/") + 1);
            }
            catch
            {
                try
                {
                    // Fallback that appends the file name's own extension from its last dot:
                    // fileName "x.jpg" gives "img/a/x.jpg.jpg". A name without a dot makes
                    // Substring(-1) throw, which is swallowed, and the key keeps no extension.
                    objectKey += fileName.Substring(fileName.LastIndexOf("."));
                }
                catch
                {
                }
            }

            try
            {
                client.PutObject(bucketName, objectKey, stream);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();

            // The computed key is returned even when the upload failed and was only logged.
            return objectKey;
        }

        public ObjectMetadata PutObjectWithMd5(string bucketName, string path, string fileName, string contentType, Stream fileStream)
        {
            logService.BeginCapture();
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "不允许为null，且长度不允许为0。");
            }
            Stream stream = fileStream;
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException("stream", "不允许为null，且长度不允许为0。");
            }
            stream.Position = 0;
            // The digest is taken after the rewind, over all stream.Length bytes.
            string md5 = OssUtils.ComputeContentMd5(stream, stream.Length);

            // Unlike PutObject, no extension is appended; the key is the trimmed path plus the
            // file name as given.
            string objectKey = path.Trim('/') + "/" + fileName;

            // ContentMd5 lets the service reject a body that does not match. ContentLength comes
            // from the stream, and the disposition names the file for inline display.
            var objectMetadata = new ObjectMetadata
            {
                ContentMd5 = md5,
                ContentLength = stream.Length,
                CacheControl = "cache",
                ContentType = contentType,
                ContentDisposition = "inline;filename=" + fileName

            };

            try
            {
                // Uploads only when no object exists at the key. An existing object is left
                // unchanged, and the new metadata is still returned.
                if (client.DoesObjectExist(bucketName, objectKey) == false)
                {
                    client.PutObject(bucketName, objectKey, stream, objectMetadata);
                }
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();

            // Returns the locally built metadata whether the object was uploaded, skipped or
            // failed.
            return objectMetadata;

        }



        /// <summary>
        /// 带超时时间的上传,使用独立OSS Ticket
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="fileName"></param>
        /// <param name="timeOut"></param>
        public void PutObjectFromFileWithTimeout(string bucketName, string key, string fileName, int timeOut = 20000)
        {
            logService.BeginCapture();
            // Builds a fresh configuration and client on every call, so timeOut (default 20000)
            // affects only this upload and not the shared client.
            var conf = new ClientConfiguration();
            conf.ConnectionTimeout = timeOut;
            var ossclintTicket = new OssClient(this.EndPoint, this.AccessKeyId, this.AccessKeySecret, conf);
            try
            {
                var result = ossclintTicket.PutObject(bucketName, key, fileName);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }

        /// <summary>
        /// Hashes the text's bytes in the system default encoding with the shared MD5 instance. The
        /// result is the lowercase hex digest with the dashes from BitConverter removed.
        /// </summary>
        private string GetMd5Hash(string str)
        {
            byte[] buffer = new byte[128];
            byte[] bPassword = System.Text.Encoding.Default.GetBytes(str);
            //对明文进行md5哈希计算 
            hashAlgorithm.TransformBlock(bPassword, 0, str.Length, buffer, 0);
            // Finishing with an empty final block completes the hash so that Hash can be read, and
            // it readies the instance for the next call.
            hashAlgorithm.TransformFinalBlock(bPassword, 0, 0);
            //16进制的字符串结果 
            return System.BitConverter.ToString(hashAlgorithm.Hash).ToLower().Replace("-", "");
        }



        /// <summary>
        /// 批量上传文件流，关键字前缀哈希化
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="str"></param>
        public void PutObjectFromStringWithHashPrefix(string bucketName, string str)
        {
            logService.BeginCapture();
            // The two bounds are equal, so the day loop below runs exactly once.
            DateTime dtBegin = new DateTime(2018, 6, 1);
            DateTime dtEnd = new DateTime(2018, 6, 1);
            for (var dttemp = dtBegin; dttemp <= dtEnd; dttemp = dttemp.AddDays(1))
            {
                // Builds "camera_01/" plus the four-digit year and the zero-padded two-digit
                // month.
                string keyTemp = "camera_01/" + dttemp.Year.ToString() + "-" + dttemp.Month.ToString().PadLeft(2, '0');
                // Prefixes the key with the first four hex characters of that text's MD5, then
                // appends "-" and the two-digit day. Keys take the shape "<4
                // hex>/camera_01/YYYY-MM-DD/00000001.dat".
                string keyPrefixFormat = GetMd5Hash(keyTemp).Substring(0, 4) + "/" + keyTemp + "-" + dttemp.Day.ToString().PadLeft(2, '0') + "/";
                // Starts at 1 and stops before 2, so one object is written per day.
                for (int i = 1; i < 2; i++)
                {

                    string key = keyPrefixFormat + i.ToString().PadLeft(8, '0') + ".dat";
                    try
                    {
                        // The body is the string encoded as ASCII, so non-ASCII characters become
                        // '?'. Each failure is logged and the loop continues.
                        System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(str));

                        var result = client.PutObject(bucketName, key, stream);
                    }
                    catch (OssException ex)
                    {
                        logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                            ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
                    }
                    catch (Exception ex)
                    {
                        logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
                    }
                }
            }
            logService.CommitCapture();
        }




        /// <summary>
        /// 文件流保存
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="str"></param>
        public void PutObjectFromString(string bucketName, string key, string str)
        {
            logService.BeginCapture();
            try
            {
                // UTF-8 encoding keeps non-ASCII characters intact.
                System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(str));
                // The SDK result is discarded; failures appear only in the log.
                var result = client.PutObject(bucketName, key, stream);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }

        /// <summary>
        /// 使用已经创建好的文件夹的名称 
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="fileName"></param>
        public void PutObjectWithDir(string bucketName, string key, string fileName)
        {
            logService.BeginCapture();
            try
            {
                // Makes the same call as the first PutObjectFromFile overload; any folder is
                // carried by the key itself.
                var result = client.PutObject(bucketName, key, fileName);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }


        public string PutObjectWithMd5(string bucketName, string fileName)
        {

            logService.BeginCapture();

            //生成Md5字符串
            string md5;
            // The file is opened and hashed outside the try, so a missing or locked file throws to
            // the caller after the capture has begun.
            using (FileStream fs = File.Open(fileName, FileMode.Open))
            {
                md5 = OssUtils.ComputeContentMd5(fs, fs.Length);
            }

            //设置文件meta信息
            ObjectMetadata objectMeta = new ObjectMetadata
            {
                ContentMd5 = md5
            };

            // The digest itself is used as the object key, so files with identical contents map to
            // the same object.
            try
            {
                //上传时会校验md5值，如果md5值错误则无法上传。
                client.PutObject(bucketName, md5, fileName, objectMeta);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
            // Returns the digest even if the upload failed and was only logged.
            return md5;//返回文件的keyname
        }


        //文件MD5校验
        //在上传过程中MD5校验
        //上传文件到OSS时支持设置文件的MD5值，OSS校验上传文件内容是否与MD5值相同，不相同则上传失败。
        //其流程为：
        //读入文件，计算HeaderMD5（对文件反复多次MD5得到）放入上传的object的请求Header中;ContentMd5是文件在传输过程中用摘要的方式来检查文件的完整性。
        //若计算内容的md5和传入的md5一致，则上传正确。否则报错。
        //Oss高级Api PutOject已经支持了这样的功能，只需要在实例化ObjectMetadata时指定ContentMd5即可。
        public void PutObjectWithMd5(string bucketName, string key, string fileName)
        {

            logService.BeginCapture();

            //生成Md5字符串
            string md5;
            // Same flow as the overload above, except that the object goes under the caller's key
            // instead of its digest.
            using (FileStream fs = File.Open(fileName, FileMode.Open))
            {
                md5 = OssUtils.ComputeContentMd5(fs, fs.Length);
            }

            //设置文件meta信息
            ObjectMetadata objectMeta = new ObjectMetadata
            {
                ContentMd5 = md5
            };
            try
            {
                //上传时会校验md5值，如果md5值错误则无法上传。
                client.PutObject(bucketName, key, fileName, objectMeta);
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }

        public void PutObjectWithHeader(string bucketName, string key, string fileName)
        {

            logService.BeginCapture();
            try
            {
                //使用通用请求头
                //文件类的meta参数可以理解为通用http请求中的请求头，通过指定PutObject参数中ObjectMeta类对象设置。
                using (FileStream fs = File.Open(fileName, FileMode.Open))
                {
                    ObjectMetadata meta = new ObjectMetadata();
                    // The content length is taken from the open file, and the stream is uploaded
                    // within the using, so the file is closed even if PutObject throws.
                    meta.ContentLength = fs.Length;
                    // Adds the same fixed user metadata entry to every object uploaded this way.
                    meta.UserMetadata.Add("github-account", "sample-account");
                    client.PutObject(bucketName, key, fs, meta);
                }
            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }


        #region 异步操作

        /// <summary>
        /// 支持异步
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="fileName"></param>
        public void AsyncPutObject(string bucketName, string key, string fileName)
        {
            logService.BeginCapture();
            try
            {
                using (FileStream fs = File.Open(fileName, FileMode.Open))
                {
                    // Fixed metadata: two user entries, no-cache, and an HTML content type
                    // regardless of the file's actual type.
                    var metadata = new ObjectMetadata();
                    metadata.UserMetadata.Add("mykey1", "myval1");
                    metadata.UserMetadata.Add("mykey2", "myval2");
                    metadata.CacheControl = "No-Cache";
                    metadata.ContentType = "text/html";

                    var pic = "Notice user: put object finish";
                    // Locking on the event serializes concurrent calls on this instance. Without
                    // it, one callback's Set could release a different caller's wait.
                    lock (_event)
                    {
                        // Starts the upload with PutObjectCallback and passes the notice text as
                        // the state object.
                        client.BeginPutObject(bucketName, key, fs, metadata, PutObjectCallback, pic.ToCharArray());
                        // Blocks until the callback sets the event. The method therefore returns
                        // only after the upload ends, and the file stays open while the SDK reads
                        // it.
                        _event.WaitOne();
                    }
                }

            }
            catch (OssException ex)
            {
                logService.Error(String.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId), "Aliyun-Oss");
            }
            catch (Exception ex)
            {
                logService.Error(String.Format("Failed with error info: {0}", ex.Message), "Aliyun-Oss");
            }
            logService.CommitCapture();
        }


        /// <summary>
        /// Runs when the asynchronous upload completes; EndPutObject surfaces any failure of the
        /// upload.
        /// </summary>
        private void PutObjectCallback(IAsyncResult ar)
        {
            logService.BeginCapture();
            try
            {
                var result = client.EndPutObject(ar);
            }
            catch (Exception ex)
            {
                logService.Error(String.Format(ex.Message), "Aliyun-Oss");
            }
            finally
            {
                // Set runs in finally so the waiting AsyncPutObject is released even when the
                // upload failed.
                _event.Set();
            }
            logService.CommitCapture();
        }

        #endregion











        /// <summary>
        /// Copies from the source's current position to its end into the target, then rewinds the
        /// target. Both streams must support Length and Position.
        /// </summary>
        public bool CopyStream(Stream source, Stream target)
        {
            int bufferSize = 1024;
            int readCount = 0;
            // Sources longer than 1024 bytes are copied in 1024-byte chunks; shorter ones use a
            // single buffer sized to the whole length.
            if (bufferSize < source.Length)
            {
                byte[] buffer = new byte[bufferSize];
                // Example: a length of 2500 runs two 1024-byte chunks (the position goes 1024, then
                // 2048 > 1476), then writes a 452-byte tail. A length of exactly 1024 takes the
                // else branch.
                while (source.Position <= source.Length - bufferSize)
                {
                    readCount = source.Read(buffer, 0, bufferSize);
                    source.Flush();

                    target.Write(buffer, 0, readCount);
                    target.Flush();
                }
                // The tail is whatever remains after the last full chunk and is at most 1024
                // bytes, so it fits the same buffer.
                int tmBufferSize = (int)(source.Length - source.Position);
                readCount = source.Read(buffer, 0, tmBufferSize);
                source.Flush();

                target.Write(buffer, 0, readCount);
                target.Flush();
            }
            else
            {
                // A buffer of the full length is used, but reading starts at the current position,
                // so fewer bytes may be read. Only readCount bytes are written.
                byte[] buffer = new byte[source.Length];
                readCount = source.Read(buffer, 0, buffer.Length);
                source.Flush();
                target.Write(buffer, 0, readCount);
                target.Flush();

            }

            // Rewinds the target so the caller can read back what was copied. The result is always
            // true, and errors surface as exceptions.
            target.Position = 0;
            return true;
        }
        #endregion
    }
}

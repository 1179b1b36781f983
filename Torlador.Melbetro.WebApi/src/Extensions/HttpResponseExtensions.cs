/*
 * Helpers that write headers and downloadable file bodies straight to an ASP.NET Core response.
 * Each method returns without doing anything once the response has started, since headers can no
 * longer change then. The three WriteFile overloads take their content from a file path, a stream
 * or a byte array. Each sets a content type and an attachment Content-Disposition header with a
 * URL-encoded name. It then writes the bytes and flushes, completes the body writer and completes
 * the response, blocking on each async step.
 */
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using Microsoft.AspNetCore.WebUtilities;
using System;

namespace Torlador.Melbetro.WebApi.Extensions
{
    public static class HttpResponseExtensions
    {

        /// <summary>返设置Header参数</summary>
        /// <param name="response"></param>        
        /// <param name="name">头名</param>
        /// <param name="value">头信息</param>
        public static void SetHeaderValue(this HttpResponse response, string name, string value)
        {
            if (response.HasStarted)
            {
                return;
            }
            // Headers.Add, unlike assigning through the indexer, fails when a header with that
            // name is already present.
            response.Headers.Add(name, value);
        }

        /// <summary>
        /// 写入文件信息
        /// </summary>
        /// <param name="response"></param>
        public static void WriteFile(this HttpResponse response, string filePath = "", string fileName = "")
        {
            if (response.HasStarted)
            {
                return;
            }
            // A path that does not exist is ignored: nothing is written and no header or status is
            // set.
            if (File.Exists(filePath))
            {
                if(string.IsNullOrEmpty(fileName)){
                    // Without an explicit name, the download name is the file's own name; for
                    // example, "/data/report.pdf" gives "report.pdf".
                    fileName = Path.GetFileName(filePath);
                }
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The whole file is loaded into one array before any header or byte is sent.
                byte[] bytes = new byte[(int)fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
                response.ContentType = "application/octet-stream";
                //通知浏览器下载文件而不是打开
                response.Headers.Add("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8));

                // These write calls are waited on in turn, so the body is flushed and completed
                // before the method returns.
                response.BodyWriter.WriteAsync(bytes).GetAwaiter().GetResult();
                response.BodyWriter.FlushAsync().GetAwaiter().GetResult();

                response.BodyWriter.CompleteAsync().GetAwaiter().GetResult();
                response.CompleteAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// 写入文件信息
        /// </summary>
        /// <param name="response"></param>
        public static void WriteFile(this HttpResponse response, string fileName, Stream stream)
        {
            if (response.HasStarted)
            {
                return;
            }
            // Trim runs before the checks, so a null fileName throws here, before the argument
            // check below.
            string fname = fileName.Trim();
            // The name only has to contain a dot somewhere: "report.xlsx" and "a.b" pass, while
            // "report" and "   " fail.
            if (string.IsNullOrEmpty(fname) || fname.IndexOf(".") < 0)
            {
                throw new ArgumentNullException(fileName, "文件名不允许空，且必须包含扩展名.");
            }
            // ToLower makes the match case-insensitive, so "Data.XLS" also gets the spreadsheet
            // type. Both extensions map to the same content type.
            if (fname.ToLower().EndsWith(".xls") || fname.ToLower().EndsWith(".xlsx"))
            {
                response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else
            {
                response.ContentType = "application/octet-stream";
            }

            // The using block disposes the caller's stream, so the stream cannot be used again
            // after this method returns.
            using (stream)
            {
                // stream.Length needs a seekable stream, and the read starts at the stream's
                // current position rather than its beginning.
                byte[] bytes = new byte[(int)stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                stream.Close();
                //通知浏览器下载文件而不是打开
                response.Headers.Add("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fname, System.Text.Encoding.UTF8));

                response.BodyWriter.WriteAsync(bytes).GetAwaiter().GetResult();
                response.BodyWriter.FlushAsync().GetAwaiter().GetResult();

                response.BodyWriter.CompleteAsync().GetAwaiter().GetResult();
                response.CompleteAsync().GetAwaiter().GetResult();
            }
        }

         /// <summary>
        /// 写入文件信息
        /// </summary>
        /// <param name="response"></param>
        public static void WriteFile(this HttpResponse response, string fileName, byte[] bytes)
        {
            if (response.HasStarted)
            {
                return;
            }
            // Same name and content-type rules as the stream overload. The given array is written
            // without being read from any source.
            string fname = fileName.Trim();
            if (string.IsNullOrEmpty(fname) || fname.IndexOf(".") < 0)
            {
                throw new ArgumentNullException(fileName, "文件名不允许空，且必须包含扩展名.");
            }
            if (fname.ToLower().EndsWith(".xls") || fname.ToLower().EndsWith(".xlsx"))
            {
                response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else
            {
                response.ContentType = "application/octet-stream";
            }
            
            //通知浏览器下载文件而不是打开
            response.Headers.Add("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fname, System.Text.Encoding.UTF8));
            
            response.BodyWriter.WriteAsync(bytes).GetAwaiter().GetResult();
            response.BodyWriter.FlushAsync().GetAwaiter().GetResult();

            response.BodyWriter.CompleteAsync().GetAwaiter().GetResult();
            response.CompleteAsync().GetAwaiter().GetResult();
            
        }

    }
}

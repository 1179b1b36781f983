/*
 * Queries parcel tracking through two Aliyun market HTTP endpoints and writes the status, method,
 * headers and body to the console. Each GET is authenticated with the AppCode in an APPCODE
 * Authorization header. Query1 and Query2 follow the same steps: build the query string, register
 * CheckValidationResult as the certificate callback for HTTPS hosts, create and send the request,
 * then read the response even when the server answers with an error status. AppCode must be set
 * before either query runs, and nothing is returned to the caller.
 */
using Torlador.Ladder.Aliyun.Core;
using System;

namespace Torlador.Ladder.Aliyun.Services
{
    /// <summary>
    /// 阿里物流服务
    /// </summary>
    public class ExpressService : Melbetro.Core.BaseService
    {
        /// <summary>
        /// 物流 服务平台提供的 AppCode
        /// </summary>
        public string AppCode { get; set; }

        /// <summary>
        /// 方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope => Melbetro.Core.ServiceLifeScope.Session;

        /// <summary>
        /// 构函
        /// </summary>
        public ExpressService() : base(false)
        { }

        /// <summary>
        /// 物流1
        /// https://market.aliyun.com/products/56928004/cmapi014680.html#sku=yuncode1168000005
        /// </summary>
        /// <param name="no"></param>
        /// <param name="express"></param>
        public void QueryX(string no, string express = "")
        {
        }

        /// <summary>
        /// 物流1
        /// https://market.aliyun.com/products/56928004/cmapi014680.html#sku=yuncode1168000005
        /// </summary>
        /// <param name="no"></param>
        /// <param name="express"></param>
        public void Query1(string no, string express = "")
        {
            string host = "https://wuliu.market.alicloudapi.com";
            string path = "/kdi";
            string method = "GET";
            // Example: no "123" with express left as "" gives no=123&type=, so the carrier type is
            // still sent, as an empty value.
            string querys = string.Format("no={0}&type={1}", no, express);
            string bodys = "";

            string url = host + path;
            System.Net.HttpWebRequest httpRequest = null;
            System.Net.HttpWebResponse httpResponse = null;

            // querys always holds at least the key names, so the ? and the query string are always
            // appended.
            if (0 < querys.Length)
            {
                url = url + "?" + querys;
            }

            if (host.Contains("https://"))
            {
                // ServicePointManager's callback is static, so this assignment applies to every
                // later HttpWebRequest in the process, not only this one.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.CreateDefault(new Uri(url));
            }
            else
            {
                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            }
            httpRequest.Method = method;
            httpRequest.Headers.Add("Authorization", "APPCODE " + AppCode);
            // bodys is empty here, so no request stream is opened and the GET goes out without a
            // body.
            if (0 < bodys.Length)
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(bodys);
                using (System.IO.Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                httpResponse = (System.Net.HttpWebResponse)httpRequest.GetResponse();
            }
            catch (System.Net.WebException ex)
            {
                // An HTTP error status makes GetResponse throw WebException; its Response holds
                // the server's reply, so error bodies are printed the same way as successful ones.
                httpResponse = (System.Net.HttpWebResponse)ex.Response;
            }

            Console.WriteLine(httpResponse.StatusCode);
            Console.WriteLine(httpResponse.Method);
            Console.WriteLine(httpResponse.Headers);
            // The response and the reader are disposed here.
            using (httpResponse)
            using (var reader = new System.IO.StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")))
            {
                // The body is decoded as UTF-8 whatever charset the response declares.
                Console.WriteLine(reader.ReadToEnd());
            }
            Console.WriteLine("\n");
        }

        /// <summary>
        /// 物流2 
        /// https://market.aliyun.com/products/56928004/cmapi013801.html#sku=yuncode580100042
        /// </summary>
        /// <param name="no"></param>
        /// <param name="express"></param>
        /// <param name="receiverPhone"></param>
        /// <param name="senderPhone"></param>
        public void Query2(string no, string express = "", string receiverPhone = "", string senderPhone = "")
        {
            // Follows the same flow as Query1 against a different provider, sending the carrier as
            // com and the number as nu.
            string host = "https://ali-deliver.showapi.com";
            string path = "/showapi_expInfo";
            string method = "GET";
            // Example: no "A1", express "sf" and no phones gives
            // com=sf&nu=A1&receiverPhone=&senderPhone=, so empty phone values are still sent.
            string querys = string.Format("com={0}&nu={1}&receiverPhone={2}&senderPhone={3}", express, no, receiverPhone, senderPhone);
            string bodys = "";

            string url = host + path;
            System.Net.HttpWebRequest httpRequest = null;
            System.Net.HttpWebResponse httpResponse = null;

            if (0 < querys.Length)
            {
                url = url + "?" + querys;
            }

            if (host.Contains("https://"))
            {
                // Replaces the same process-wide callback that Query1 sets.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.CreateDefault(new Uri(url));
            }
            else
            {
                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            }
            httpRequest.Method = method;
            httpRequest.Headers.Add("Authorization", "APPCODE " + AppCode);
            if (0 < bodys.Length)
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(bodys);
                using (System.IO.Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                httpResponse = (System.Net.HttpWebResponse)httpRequest.GetResponse();
            }
            catch (System.Net.WebException ex)
            {
                // An error status still yields a readable response, taken from the exception.
                httpResponse = (System.Net.HttpWebResponse)ex.Response;
            }

            Console.WriteLine(httpResponse.StatusCode);
            Console.WriteLine(httpResponse.Method);
            Console.WriteLine(httpResponse.Headers);
            using (httpResponse)
            using (var reader = new System.IO.StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")))
            {
                // The body is decoded as UTF-8 whatever charset the response declares.
                Console.WriteLine(reader.ReadToEnd());
            }
            Console.WriteLine("\n");
        }

        /// <summary>
        /// 校验服务器证书
        /// </summary>
        /// <returns>证书是否有效</returns>
        public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when the SSL policy reports no errors, so a name
            // mismatch, a chain failure or a missing certificate fails the request.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <returns></returns>
        public override Melbetro.Core.IMonitorInfo GetMonitorInfo()
        {
            // This service provides no monitoring data.
            return null;
        }
    }
}

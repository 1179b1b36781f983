/*
 * Queries parcel tracking through two HTTP market APIs and writes the outcome to the console
 * instead of returning it. Each query method builds a GET URL from its arguments, installs
 * CheckValidationResult as the certificate callback and authorizes with AppCode in an APPCODE
 * header. It then prints the status, method, headers and body of the reply, error replies
 * included. The two methods differ only in host, path and parameter names.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Torlador.Melbetro.Ladder.AliyunMarket
{
    /// <summary>
    /// 物流查询
    /// </summary>
    public class ExpressService : BaseService
    {
        /// <summary>
        /// Must be set before a query runs; it is sent verbatim after "APPCODE " in the
        /// Authorization header.
        /// </summary>
        public string AppCode { get; set; }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Session;

        public ExpressService() : base(false)
        {

        }

        /// <summary>
        /// 轨迹查询
        /// </summary>
        /// <param name="no"></param>
        /// <param name="express">EMS</param>
        public void QueryX(string no, string express = "")
        {

        }

        /// <summary>
        /// 运单号查询快递,返回JSON
        /// </summary>
        /// <param name="no"></param>
        /// <param name="express">申通,汇通,EMS,顺丰,韵达</param>
        public void Query1(string no, string express = "")
        {
            String host = "https://wuliu.market.alicloudapi.com";
            String path = "/kdi";
            String method = "GET";
            // Arguments are inserted into the query as given, so no="123" and express="EMS"
            // produce "no=123&type=EMS", and an empty express still sends "type=" with no value.
            String querys = $"no={no}&type={express}";
            String bodys = "";
            String url = host + path;
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;

            if (0 < querys.Length)
            {
                url = url + "?" + querys;
            }

            if (host.Contains("https://"))
            {
                // ServerCertificateValidationCallback is a static setting. This assignment
                // replaces any earlier callback and applies to every later HTTPS request in the
                // process, not only this one.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
            }
            else
            {
                httpRequest = (HttpWebRequest)WebRequest.Create(url);
            }
            httpRequest.Method = method;
            httpRequest.Headers.Add("Authorization", "APPCODE " + AppCode);
            if (0 < bodys.Length)
            {
                byte[] data = Encoding.UTF8.GetBytes(bodys);
                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                // GetResponse throws WebException for HTTP error statuses, and the exception's
                // Response still holds the server reply, so the printing below also runs for
                // failures.
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            }
            catch (WebException ex)
            {
                httpResponse = (HttpWebResponse)ex.Response;
            }

            Console.WriteLine(httpResponse.StatusCode);
            Console.WriteLine(httpResponse.Method);
            Console.WriteLine(httpResponse.Headers);
            // The using blocks dispose the reader and the response once the body has been read.
            using (httpResponse)
            using (var reader = new System.IO.StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")))
            {
                Console.WriteLine(reader.ReadToEnd());
            }
            Console.WriteLine("\n");
        }

        /// <summary>
        /// 物流查询(全国物流查询API,返回XML)
        /// </summary>
        public void Query2(string no, string express = "", string receiverPhone = "", string senderPhone = "")
        {
            String host = "https://ali-deliver.showapi.com";
            String path = "/showapi_expInfo";
            String method = "GET";
            // All four parameters are always present, so no="123" with the other arguments empty
            // yields "com=&nu=123&receiverPhone=&senderPhone=".
            String querys = $"com={express}&nu={no}&receiverPhone={receiverPhone}&senderPhone={senderPhone}";
            String bodys = "";
            String url = host + path;
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;

            if (0 < querys.Length)
            {
                url = url + "?" + querys;
            }

            if (host.Contains("https://"))
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
            }
            else
            {
                httpRequest = (HttpWebRequest)WebRequest.Create(url);
            }
            httpRequest.Method = method;
            httpRequest.Headers.Add("Authorization", "APPCODE " + AppCode);
            if (0 < bodys.Length)
            {
                byte[] data = Encoding.UTF8.GetBytes(bodys);
                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            }
            catch (WebException ex)
            {
                httpResponse = (HttpWebResponse)ex.Response;
            }

            Console.WriteLine(httpResponse.StatusCode);
            Console.WriteLine(httpResponse.Method);
            Console.WriteLine(httpResponse.Headers);
            using (httpResponse)
            using (var reader = new System.IO.StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")))
            {
                Console.WriteLine(reader.ReadToEnd());
            }
            Console.WriteLine("\n");
        }

        /// <summary>
        /// 远程服务器证书验证
        /// </summary>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Any SslPolicyErrors flag, such as a name mismatch or an untrusted chain, makes the
            // handshake fail and the request throw.
            return errors == System.Net.Security.SslPolicyErrors.None; //仅接受有效证书
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}

/*
 * Request arguments for an API test case; ApiTestingService reads the method, timeout, encoding,
 * headers and, for POST, the content type and data.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Torlador.Melbetro.Test.Models
{
    public class ApiActionArgument
    {
        /// <summary>
        /// GET by default; the method is compared upper-cased, so "post" also works.
        /// </summary>
        public string Method { get; set; } = "GET";
        public string Url { get; set; }
        public int Timeout { get; set; } = 60;
        public Encoding Encoding { get; set; }
        public KeyValuePair<string, string>[] Headers { get; set; }
        public X509Certificate Certificate { get; set; }
        public string ContentType { get; set; } = "application/x-www-form-urlencoded";
        public KeyValuePair<string, object>[] Data { get; set; }
    }
}

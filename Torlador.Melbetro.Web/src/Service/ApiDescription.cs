/*
 * Plain settable record describing one API service: its type, URL, name and parameter rules. It
 * also carries the access, session, logging, threading, blocking and encryption settings that
 * ApiServiceAttribute exposes, so a description can be built without an attribute.
 */
using Torlador.Melbetro.Web.Core;

namespace Torlador.Melbetro.Web.Service
{
    public class ApiDescription : IApiDescription, IApiService
    {
        public string TypeName { get; set; }

        public string Url { get; set; }

        public string Description { get; set; }

        public bool CheckSession { get; set; }

        public string ServiceName { get; set; }

        public IPramaRule[] PramaRuleList { get; set; }

        public bool EnableSession { get; set; }

        public bool IsWebMethod { get; set; }

        public ServiceAccessLevel Level { get; set; }

        public bool ApiLogEnable { get; set; }

        public bool InThread { get; set; }

        public bool IsBlock { get; set; }

        public string BlockMsg { get; set; }

        public string EncryptKey { get; set; }

        public string EncryptHandler { get; set; }

        public ApiDescription()
        {
        }
    }
}

/*
 * Attribute that marks an API service with its access level, session and logging switches, and its
 * threading, blocking and encryption settings. Each constructor assigns every property, so none
 * relies on its type default. The constructors differ only in which values come from arguments.
 */
using Torlador.Melbetro.Web.Core;
using System;

namespace Torlador.Melbetro.Web.Service
{
    public class ApiServiceAttribute : System.Attribute, IApiService
    {
        public ServiceAccessLevel Level { get; set; }

        public string Description { get; set; }

        public bool CheckSession { get; set; }

        public bool ApiLogEnable { get; set; }

        public bool InThread { get; set; }

        /// <summary>
        /// Private setters: only the constructor taking blockMsg can turn blocking on, and named
        /// attribute arguments cannot set these two.
        /// </summary>
        public bool IsBlock { get; private set; }

        public string BlockMsg { get; private set; }

        public string EncryptKey { get; set; }

        public string EncryptHandler { get; set; }

        public ApiServiceAttribute(string des, bool checkSession, bool apiLogEnable)
        {
            this.Level = ServiceAccessLevel.Public;
            this.Description = des;
            this.CheckSession = checkSession;
            this.ApiLogEnable = apiLogEnable;
            this.InThread = false;
            this.IsBlock = false;
            this.BlockMsg = "";
            this.EncryptKey = null;
            this.EncryptHandler = null;
        }

        public ApiServiceAttribute(string des, bool checkSession, ServiceAccessLevel level, bool apiLogEnable, string enKey, string enHandler)
        {
            this.Level = level;
            this.Description = des;
            this.CheckSession = checkSession;
            this.ApiLogEnable = apiLogEnable;
            this.InThread = false;
            this.IsBlock = false;
            this.BlockMsg = "";
            this.EncryptKey = enKey;
            this.EncryptHandler = enHandler;
        }
        public ApiServiceAttribute(string des, bool checkSession, ServiceAccessLevel level, bool apiLogEnable, string enKey)
        {
            this.Level = level;
            this.Description = des;
            this.CheckSession = checkSession;
            this.ApiLogEnable = apiLogEnable;
            this.InThread = false;
            this.IsBlock = false;
            this.BlockMsg = "";
            this.EncryptKey = enKey;
            // Given a key but no handler name, the handler defaults to the string AesEncrypt; the
            // six-argument overload lets the caller choose it.
            this.EncryptHandler = "AesEncrypt";
        }

        /// <summary>
        /// With only a description, as in [ApiService("list")], this overload applies: session
        /// checked, Public level, logging on, not in a thread. A string and two bools, such as
        /// ("d", true, false), bind to the three-parameter overload instead, which C# prefers
        /// because it needs no defaults; both set the same values.
        /// </summary>
        public ApiServiceAttribute(string des, bool checkSession = true, ServiceAccessLevel level = ServiceAccessLevel.Public, bool apiLogEnable = true, bool inThread = false)
        {
            this.Level = level;
            this.Description = des;
            this.CheckSession = checkSession;
            this.ApiLogEnable = apiLogEnable;
            this.InThread = inThread;
            this.IsBlock = false;
            this.BlockMsg = "";
            this.EncryptKey = null;
            this.EncryptHandler = null;
        }

        /// <summary>
        /// A second string selects this overload: ("d", "closed") yields IsBlock true and BlockMsg
        /// "closed", with session checking and logging on by default.
        /// </summary>
        public ApiServiceAttribute(string des, string blockMsg, bool checkSession = true, bool apiLogEnable = true)
        {
            this.Level = ServiceAccessLevel.Public;
            this.Description = des;
            this.CheckSession = checkSession;
            this.ApiLogEnable = apiLogEnable;
            this.InThread = false;
            this.IsBlock = true;
            this.BlockMsg = blockMsg;
            this.EncryptKey = null;
            this.EncryptHandler = null;
        }
    }
}

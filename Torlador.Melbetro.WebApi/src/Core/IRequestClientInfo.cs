/*
 * Describes the client side of an HTTP request: URL, method, Accept headers as string arrays,
 * request id, connection, content length and type, remote host, origin, referer, user agent, DNT,
 * cookies, session, authorization, client IP and browser details.
 */
namespace Torlador.Melbetro.WebApi.Core
{
    public interface IRequestClientInfo
    {
        string URL { get;   }
        string Method { get;   }
        
        string[] Accept { get;   }
        string[] AcceptEncoding { get;   }
        string[] AcceptLanguage { get;   }
        string RequestId { get;   }
        string Connection { get;   }
        long ContentLength { get;   }
        string ContentType { get;   }
        

        string RemoteHostIp { get;   }
        string RemoteHostName { get;   }

        string Origin { get;   }
        string Referer { get;   }
        string UserAgent { get;   }
        int DNT { get;   }
  
        string Cookies { get;   }
        string SessionId { get;   }
        string Authorization { get;   }

        string ClientIp { get;   }

        string BrowserType { get; }

        string BrowserMajorVersion { get; }

        string BrowserVersion { get; }

        string BrowserPlatform { get; }

        /// <summary>
        /// BrowserId is the only member with a setter.
        /// </summary>
        string BrowserId { get; set; } 
        bool IsMobile { get; }
    }
}

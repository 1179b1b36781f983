/*
 * Describes one cacheable session: its key, owning user key, timestamps, the client details
 * recorded for it, and a typed data slot.
 */
using System;
using Torlador.Melbetro.Cache;

namespace Torlador.Melbetro.WebApi.Session
{
    public interface ISession : ICacheObject
    {

        string SessionKey { get; }

        string UserKey { get; set; }

        /// <summary>
        /// CreateTime has only a getter, so callers cannot reset it; ModifyTime can be updated.
        /// </summary>
        DateTime CreateTime { get; }

        DateTime ModifyTime { get; set; }

        string ClientIp { get; set; }

        string FromHost { get; set; }

        string FromReferer { get; set; }

		string FromUserAgent { get; set; }

		string BrowserId { get; set; }

		string CookiesId { get; set; }

		/// <summary>
		/// Both data accessors accept only ISessionData types with a parameterless constructor.
		/// </summary>
		T GetData<T>() where T : ISessionData, new();

        void SetData<T>(T data) where T : ISessionData, new();
    }
}

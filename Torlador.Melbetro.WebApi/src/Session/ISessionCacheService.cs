/*
 * Service-level session API bound to one cache channel that creates, looks up, resets and removes
 * sessions by key, and also lists or clears them in bulk.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Session
{
    public interface ISessionCacheService : IService
    {

        string CacheChannelName { get; }

		bool ExistSession(string key);


        /// <summary>
        /// Unlike the provider's Add, callers pass no group or session key here; the lifetime
        /// defaults to 30 minutes.
        /// </summary>
        ISession AddSession(string userKey, ISessionData data, string clientIP, string host, string referer,string userAgent, int minutes = 30);


        ISession AddSession(string userKey, ISessionData data, string clientIP, string host, string referer, string userAgent, TimeSpan timeSpan);


        /// <summary>
        /// Returns a string rather than an ISession; T fixes the type of the session data.
        /// </summary>
        string ResetSession<T>(string key, string host, string referer, string userAgent, int minutes = 30) where T : ISessionData, new();

		ISession GetSession(string key);

		/// <summary>
		/// T must also be a reference type here, which ISession.GetData does not require.
		/// </summary>
		T GetSessionData<T>(string key) where T : class, ISessionData, new();

		ISession[] GetAllSession();

		void RemoveSession(string key);


		/// <summary>
		/// Removes only expired sessions; RemoveAllSession clears all of them.
		/// </summary>
		void RemoveExpiredSession();

		void RemoveAllSession();
	}
}

/*
 * Keeps web sessions as DBMemorySessionModel entries in a database-backed memory cache and serves
 * them through ISessionCacheService. Add builds a model from the user and request details, flags
 * it new and stores it with Put; the other members forward to the provider and cast entries back
 * to ISession.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Web.Core
{
	/// <summary>
	/// Session缓存服务
	/// </summary>
	public class DBMemorySessionCacheService : DBMemoryCacheProvider<DBMemorySessionModel>, ISessionCacheService, IService
	{
		public override ServiceProxcy LifeScope => ServiceProxcy.Sington;
		Type ISessionCacheService.CacheProvider => GetType();
		/// <summary>
		/// All sessions from this instance share one group, "TORLADOR_SESSION" by default, which
		/// RemoveAll clears as a unit.
		/// </summary>
		public DBMemorySessionCacheService(IDBSession dBSession, string group = "TORLADOR_SESSION", bool initial = false) : base(dBSession, group, initial) { }

		/// <summary>
		/// The minutes become a TimeSpan, so 90 gives one hour thirty minutes.
		/// </summary>
		ISession ISessionCacheService.Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, int minutes)
		{
			var session = new DBMemorySessionModel(key, data, new TimeSpan(0, minutes, 0))
			{
				UserId = userId,
				ClientIP = clientIP,
				FromHost = host,
				FromReferer = referer,
				FromUserAgent = userAgent
			};
			session.SetState(ObjectStateType.New);
			Put(session);
			return session;
		}

		ISession ISessionCacheService.Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, TimeSpan timeSpan)
		{
			var session = new DBMemorySessionModel(key, data, timeSpan)
			{
				UserId = userId,
				ClientIP = clientIP,
				FromHost = host,
				FromReferer = referer,
				FromUserAgent = userAgent
			};
			session.SetState(ObjectStateType.New);
			Put(session);
			return session;
		}

		ISession[] ISessionCacheService.GetList()
		{
			// Each entry from the provider is cast to ISession, which the model type implements.
			var list = GetList();
			var result = new List<ISession>();
			for (int i = 0; i < list.Length; i++)
			{
				result.Add((ISession)list[i]);
			}
			return result.ToArray();
		}

		ISession ISessionCacheService.Get(string key)
		{
			return (ISession)Get(key);
		}

		void ISessionCacheService.Remove(string key)
		{
			Remove(key);
		}

		void ISessionCacheService.RemoveAll()
		{
			// Clears the whole group, not one key.
			Clear(Group);
		}
		/// <summary>
		/// Hides rather than overrides the base member, so a call through a base-typed reference
		/// runs the base version.
		/// </summary>
		public new object GetMonitorInfo()
		{
			return GetList();
		}
	}
}

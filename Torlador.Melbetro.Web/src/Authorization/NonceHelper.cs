/*
 * Issues one-time nonces and checks them against a counter that must keep increasing. The store is
 * a process-wide static concurrent dictionary keyed by nonce. Each entry holds the last accepted
 * count and an expiry time.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

using Torlador.Melbetro;

namespace Torlador.Melbetro.Web.Authorization
{
	public class NonceHelper
	{
		private static ConcurrentDictionary<string, Tuple<int, DateTime>> nonces = new ConcurrentDictionary<string, Tuple<int, DateTime>>();

		public static string Generate()
		{
			byte[] nonceBytes = new byte[16];
			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(nonceBytes);
			}

			// Sixteen random bytes are turned into a string with the system default encoding and
			// then hashed with ToMD5Hash. The hash becomes the key, stored with count 0 and an
			// expiry ten minutes away.
			var nonce = Encoding.Default.GetString(nonceBytes).ToMD5Hash();
			nonces.TryAdd(nonce, new Tuple<int, DateTime>(0, DateTime.Now.AddMinutes(10)));

			return nonce;
		}

		public static bool IsValid(string nonce, string nonceCount)
		{
			Tuple<int, DateTime> timeAndLastCount = null;
			nonces.TryGetValue(nonce, out timeAndLastCount);

			// For example, with a stored count of 2, a nonceCount of "3" is accepted and stored; a
			// second "3" is then rejected.
			if (timeAndLastCount != null && int.Parse(nonceCount) > timeAndLastCount.Item1 && timeAndLastCount.Item2 > DateTime.Now)
			{
				// TryUpdate compares against the tuple read above, so if another caller changed
				// the entry in between, this returns false.
				return nonces.TryUpdate(nonce, new Tuple<int, DateTime>(int.Parse(nonceCount), timeAndLastCount.Item2), timeAndLastCount);
			}

			// Entries found expired are removed here; entries that are never checked again stay in
			// the dictionary.
			if (timeAndLastCount != null && timeAndLastCount.Item2 <= DateTime.Now)
			{
				nonces.TryRemove(nonce, out timeAndLastCount);
			}

			return false;
		}
	}
}

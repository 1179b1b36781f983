/*
 * Holds a once value, a state and an expiry time, all fixed at construction because the setters
 * are private.
 */
using System;

namespace Torlador.Melbetro.Security
{
    /// <summary>
    /// 一次性流水号
    /// </summary>
    public class OnceStateCode
    {
        public string Once { get; private set; }

        public string State { get; private set; }

        public DateTime ExpireAt { get; private set; }

        public OnceStateCode(string once, string state, DateTime expireAt)
        {
            Once = once;
            State = state;
            ExpireAt = expireAt;
        }
    }
}

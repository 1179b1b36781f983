using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Monitor;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Core
{
    public class MonitorInfo
    {
        public MonitorInfo()
        {
        }
    }
}

using System.Net.NetworkInformation;

namespace Torlador.Melbetro
{
    /// <summary>
    /// IP地址帮助类
    /// </summary>
    public static class IpHelper
    {
        /// <summary>
        /// 获取本机内网IP地址列表（不含回环地址；没有可用网卡时返回127.0.0.1）
        /// </summary>
        /// <param name="contianIPv6">是否包含IPv6地址</param>
        public static string[] GetInternalIp(bool contianIPv6 = true)
        {
            var list = NetworkInterface.GetAllNetworkInterfaces()
                .Where(p => p.OperationalStatus == OperationalStatus.Up && p.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(p => p.GetIPProperties().UnicastAddresses)
                .Select(p => p.Address)
                .Where(p => p.AddressFamily == AddressFamily.InterNetwork || (contianIPv6 && p.AddressFamily == AddressFamily.InterNetworkV6))
                .OrderBy(p => p.AddressFamily == AddressFamily.InterNetwork ? 0 : 1)
                .Select(p => p.ToString())
                .Distinct()
                .ToArray();
            return list.Length > 0 ? list : new[] { IPAddress.Loopback.ToString() };
        }

        /// <summary>
        /// 是否为IP地址
        /// </summary>
        public static bool IsIp(string ip)
        {
            return !string.IsNullOrEmpty(ip) && IPAddress.TryParse(ip, out _);
        }

        /// <summary>
        /// 是否为内网（私有、回环、链路本地）地址
        /// </summary>
        public static bool IsPrivateIp(string ip)
        {
            if (!IPAddress.TryParse(ip ?? "", out var address))
            {
                return false;
            }
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            if (IPAddress.IsLoopback(address))
            {
                return true;
            }
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.IsIPv6UniqueLocal;
            }
            var b = address.GetAddressBytes();
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254);
        }

        /// <summary>
        /// IP是否在列表范围内
        /// <para>列表项可为完整地址（127.0.0.1）、末尾为0或*的网段（192.168.0.0 即 192.168.*.*）或CIDR（10.0.0.0/8）</para>
        /// </summary>
        public static bool IpInRanges(string ip, string[] ranges)
        {
            if (string.IsNullOrEmpty(ip) || ranges == null || !IPAddress.TryParse(ip, out var address))
            {
                return false;
            }
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            foreach (var range in ranges)
            {
                if (string.IsNullOrWhiteSpace(range))
                {
                    continue;
                }
                var item = range.Trim();
                if (item.Contains('/'))
                {
                    if (IPNetwork.TryParse(item, out var network) && network.Contains(address))
                    {
                        return true;
                    }
                    continue;
                }
                if (IPAddress.TryParse(item, out var one) && one.Equals(address))
                {
                    return true;
                }
                var segs = item.Split('.');
                var ipSegs = address.ToString().Split('.');
                if (segs.Length != 4 || ipSegs.Length != 4)
                {
                    continue;
                }
                // Trailing 0 or * segments are wildcards.
                int last = 3;
                while (last >= 0 && (segs[last] == "0" || segs[last] == "*"))
                {
                    last--;
                }
                bool match = true;
                for (int i = 0; i <= last; i++)
                {
                    if (segs[i] != "*" && segs[i] != ipSegs[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && last < 3)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

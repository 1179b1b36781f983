/*
 * Static query point for runtime monitoring that forwards service and enum monitor requests to
 * ServicesContainer and EnumsContainer. It also reports the host name, internal IPs and entry
 * assembly name, and derives host and process fingerprints. A fingerprint is built from
 * Environment values, AES-encrypted with a key taken from ServicesContainer.ProjectId, and then
 * hashed with SHA256. IP lists and fingerprints are kept in static fields after first use, so
 * ProjectId must already be set before the first key request.
 */
namespace Torlador.Melbetro
{
    using Torlador.Melbetro.Containers;
    using Torlador.Melbetro.Core;
    using Torlador.Melbetro.Helpers;
    using Torlador.Melbetro.Security;
    using System;
    using System.Data;
    using System.Net;
    using System.Runtime.InteropServices;

    /// <summary>
    /// 系统性能监控服务
    /// </summary>
    public static class SysMonitor
    {
        #region 属性

        /// <summary>
        /// 服务器IPv4/IPv6内网IP地址列表
        /// </summary>
        private static String[] _serverIP = null;

        /// <summary>
        /// 服务器内网IPv6地址列表
        /// </summary>
        private static String[] _serverIP_v6 = null;

        /// <summary>
        /// 主机特征值
        /// </summary>
        private static String _hostKey = "";

        /// <summary>
        /// 当前进程特征值
        /// </summary>
        private static String _precessKey = "";

        #endregion 属性

        #region 方法

        /// <summary>
        /// 获取项目唯一编码
        /// </summary>
        /// <returns>项目唯一编码</returns>
        public static String GetProjetctId()
        {
            return ServicesContainer.ProjectId;
        }

        /// <summary>
        /// 获取全部系统服务实例的运行信息
        /// </summary>
        /// <returns>系统服务实例的运行信息</returns>
        public static DataTable GetServicesInfo()
        {
            return ServicesContainer.GetMonitorInfo();
        }

        /// <summary>
        /// 获取指定类型服务实例的运行信息
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <returns>服务实例的运行信息</returns>
        public static object GetMonitorInfo<T>()
            where T : IService
        {
            // Returns null instead of throwing when GetService<T> gives no instance, so callers
            // must handle a missing service.
            var service = ServicesContainer.GetService<T>();
            if (service == null)
            {
                return null;
            }

            return service.GetMonitorInfo();
        }

        /// <summary>
        /// 获取指定类型服务实例的运行信息
        /// </summary>
        /// <param name="serviceTypeFullName">服务类型全名</param>
        /// <returns>服务实例运行信息</returns>
        public static object GetMonitorInfo(string serviceTypeFullName)
        {
            // Does the same lookup as the generic overload but by full type name, and passes a
            // null result on as null.
            var service = ServicesContainer.GetService(serviceTypeFullName);
            if (service == null)
            {
                return null;
            }

            return service.GetMonitorInfo();
        }

        /// <summary>
        /// 获取全部枚举类的运行信息
        /// </summary>
        /// <returns>枚举类的运行信息</returns>
        public static DataTable GetErrorCodesInfo()
        {
            return EnumsContainer.GetMonitorInfo();
        }

        /// <summary>
        /// 获取服务器内网IP地址列表
        /// </summary>
        /// <param name="contianIPv6">是否包含IPv6的内网IP</param>
        /// <returns>服务器IPv4/IPv6内网IP地址列表</returns>
        public static string[] GetInternalIp(bool contianIPv6 = true)
        {
            // The two flag values are cached separately: each list is fetched from IpHelper until
            // it comes back non-null and is then reused, so later network changes are not seen.
            if (contianIPv6)
            {
                if (_serverIP_v6 == null)
                {
                    _serverIP_v6 = IpHelper.GetInternalIp(contianIPv6);
                }
                return _serverIP_v6;
            }
            else
            {
                if (_serverIP == null)
                {
                    _serverIP = IpHelper.GetInternalIp(contianIPv6);
                }
                return _serverIP;
            }
        }

        /// <summary>
        /// 获取服务器主机名称
        /// </summary>
        /// <returns>当前服务器主机名称，失败则返回null</returns>
        public static string GetHostName()
        {
            // On Linux the name comes from the MY_NODE_NAME environment variable, which yields
            // null when that variable is unset; Windows and macOS ask DNS for the local host name,
            // and any other platform gets null.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return Environment.GetEnvironmentVariable("MY_NODE_NAME");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return Dns.GetHostName();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return Dns.GetHostName();
            }
            return null;
        }

        /// <summary>
        /// 获取主机特征值
        /// </summary>
        /// <returns>SHA256 Hash特征值</returns>
        public static string GetHostKey()
        {
            // The empty string marks the key as not yet computed, so the hash is built once and
            // the same value is returned for the rest of the process.
            if (String.IsNullOrEmpty(_hostKey))
            {
                _hostKey = StringHelper.GetSHA256(GetHostInfo());
            }
            return _hostKey;
        }

        /// <summary>
        /// 获取主机信息
        /// </summary>
        /// <returns>加密后的主机信息</returns>
        public static string GetHostInfo()
        {
            // Only machine-level facts go into this string, so processes on one host with the same
            // user and runtime version produce the same text.
            string hostInfo = $"MachineName={Environment.MachineName},OS={Environment.OSVersion.ToString()},ProcessorCount={Environment.ProcessorCount},DotNetVersion={Environment.Version.ToString()}, UserDomainName={Environment.UserDomainName},UserName={Environment.UserName},Is64BitProcess={Environment.Is64BitProcess},Is64BitOperatingSystem={Environment.Is64BitOperatingSystem}";
            // The AES key is the project id with hyphens removed, padded on the right with '=' to
            // 32 characters. An id of 24 characters after removal gets eight '=' appended, while
            // an id of 32 or more characters is used unchanged.
            return ServicesContainer.GetService<IEncryptService>(new EncryptService()).AesEncrypt(hostInfo, ServicesContainer.ProjectId.Replace("-", "").PadRight(32, '='));
        }

        /// <summary>
        /// 获取当前进程特征值
        /// </summary>
        /// <returns>SHA256 Hash特征值</returns>
        public static string GetProcessKey()
        {
            // Cached like the host key, so values that can change later, such as CurrentDirectory,
            // stay at their first-call values.
            if (String.IsNullOrEmpty(_precessKey))
            {
                _precessKey = StringHelper.GetSHA256(GetProcessInfo());
            }
            return _precessKey;
        }

        /// <summary>
        /// 获取进程信息
        /// </summary>
        /// <returns>加密后的进程信息</returns>
        public static string GetProcessInfo()
        {
            // Unlike the host string, this adds the process path, current directory and process
            // id, so the resulting key differs between processes on the same host.
            string processInfo = $"MachineName={Environment.MachineName},OS={Environment.OSVersion.ToString()},DotNetVersion={Environment.Version.ToString()},ProcessPath={Environment.ProcessPath},CurrentDirectory={Environment.CurrentDirectory},ProcessId={Environment.ProcessId},UserDomainName={Environment.UserDomainName},UserName={Environment.UserName},Is64BitProcess={Environment.Is64BitProcess},Is64BitOperatingSystem={Environment.Is64BitOperatingSystem}";
            return ServicesContainer.GetService<IEncryptService>(null).AesEncrypt(processInfo, ServicesContainer.ProjectId.Replace("-", "").PadRight(32, '='));
        }

        /// <summary>
        /// 获取入口程序集名称（消息客户端以此作为客户端程序标识）
        /// </summary>
        public static string GetEntryAssemblyName()
        {
            // Falls back to an empty string when there is no entry assembly, so the result is
            // never null.
            return System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "";
        }

        #endregion 方法
    }
}

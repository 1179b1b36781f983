using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库配置信息
    /// </summary>
    [Serializable]
    public class DBConfig : IDBConfig
    {
        /// <summary>
        /// 主机ip地址（localhost）
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 端口（MySql 3306）
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 数据库名
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// 数据库类型
        /// </summary>
        public DatabaseType DbType { get; set; }
    }
}

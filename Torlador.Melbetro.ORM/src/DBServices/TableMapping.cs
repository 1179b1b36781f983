using System;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 表映射
    /// </summary>
    [Serializable]
    public class TableMapping : ITableMapping
    {
        /// <summary>
        /// 源表名
        /// </summary>
        [Text("源表名", LangCode.zh_CN)]
        public string SourceTableName { get; set; }

        /// <summary>
        /// 目标表名
        /// </summary>
        [Text("目标表名", LangCode.zh_CN)]
        public string TargetTableName { get; set; }

        /// <summary>
        /// 字段映射数组
        /// </summary>
        public FieldMapping[] Fields { get; set; }
    }
}

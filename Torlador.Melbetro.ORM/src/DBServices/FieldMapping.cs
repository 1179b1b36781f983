using System;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 字段映射
    /// </summary>
    [Serializable]
    public class FieldMapping : IFieldMapping
    {
        /// <summary>
        /// 源字段名称
        /// </summary>
        [Text("源字段名", LangCode.zh_CN)]
        public string SourceFieldName { get; set; }

        /// <summary>
        /// 目的字段名称
        /// </summary>
        [Text("目标字段名", LangCode.zh_CN)]
        public string TargetFieldName { get; set; }
    }
}

/*
 * Describes one property of a persistent model as stored in dev_model_field, linked to a parent
 * model record through the long ModelId. It holds the property and column names, each paired with
 * a hash string, plus display text, base data type, CLR Type, status, and first and last version
 * numbers. Unlike Model, it has no current version. Nothing computes the hash strings, so they
 * must be filled in alongside the names. ValueType is a System.Type but is declared with
 * StringTypeAttribute, and ModelId's IntegerTypeAttribute is the only one given a fourth argument
 * (13).
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 业务数据模型属性配置类
    /// <para>业务模型</para>
    /// </summary>
    [Serializable]
    [TableAttribute("持久化对象模型字段", "dev_model_field")]
    #region 接口声明
    [WebApi.Attributes.CURDAttribute(ModelCURDFlag.Read, typeof(DevopsController))]
    #endregion
    class ModelField : DevModelBase
    {
        #region 成员
        /// <summary>
        /// 父ID
        /// </summary>
        [IntegerTypeAttribute("model_id", "模型ID", 22, 13)]
        [TextAttribute("模型ID")]
        public long ModelId { get; set; }

        /// <summary>
        /// 属性名
        /// </summary>
        [StringTypeAttribute("property_name", "属性名", 24, 100)]
        [TextAttribute("属性名")]
        public string PropertyName { get; set; }

        /// <summary>
        /// 属性名hashcode
        /// </summary>
        [StringTypeAttribute("p_hash", "属性名哈希值", 26, 100)]
        [TextAttribute("属性名哈希值")]
        public string PNameHashCode { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        [StringTypeAttribute("col_name", "字段名", 28, 100)]
        [TextAttribute("字段名")]
        public string ColumnName { get; set; }

        /// <summary>
        /// 字段名hashcode
        /// </summary>
        [StringTypeAttribute("cn_hash", "字段名哈希值", 30, 100)]
        [TextAttribute("字段名哈希值")]
        public string CNameHashCode { get; set; }

        /// <summary>
        /// Display text for the field; nothing here falls back to PropertyName, so it stays null
        /// until set.
        /// </summary>
        [StringTypeAttribute("text", "文字", 32, 100)]
        [TextAttribute("文字")]
        public string Text { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [StringTypeAttribute("data_type", "基础类型", 34, 30)]
        [TextAttribute("基础类型")]
        public Melbetro.Core.BaseDataType DataType { get; set; }

        /// <summary>
        /// 属性类型
        /// </summary>
        [StringTypeAttribute("value_type", "属性类型", 36, 100)]
        [TextAttribute("属性类型")]
        public Type ValueType { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [StringTypeAttribute("status", "状态", 38, 20)]
        [TextAttribute("状态")]
        public ModelFieldStatus Status { get; set; }


        /// <summary>
        /// 最早版本号
        /// </summary>
        [IntegerTypeAttribute("f_ver", "最早版本号", 40)]
        [TextAttribute("最早版本号")]
        public int FirstVersion { get; set; }

        /// <summary>
        /// 最新版本
        /// </summary>
        [IntegerTypeAttribute("l_ver", "最新版本号", 42)]
        [TextAttribute("最新版本号")]
        public int LastVersion { get; set; }
        #endregion
    }
}

/*
 * Property attribute for a structured-token column: a redundant String column whose existence is
 * left as Unknown, plus a method to set its format string after construction.
 */
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 实体对象的结构性令牌属性的特性定义
    /// 结构型令牌是一个包裹了列标识字段的框。
    /// 结构型令牌在后台自动组装，同时解析各自结构型列
    /// 结构型令牌可以包裹多个属性
    /// 使用结构型令牌可以将多个属性打包成一个结构型属性列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StructTokenPropertyAttribute : RedundancePropertyAttribute
    {
        /// <summary>
        /// 声明一个结构型令牌属性
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="caption">列标题</param>
        /// <param name="columnIndex">列编号</param>
        public StructTokenPropertyAttribute(string columnName, string caption, int columnIndex) : base(columnName, caption, columnIndex, 300, BaseDataType.String)
        {
            // Because IsRedundance is true, ObjectBuilder's generated loaders skip this property,
            // so it is never filled directly from a row or collection.
            this.IsRedundance = true;
            // Unknown means the column's presence has not been decided, as opposed to being known
            // to exist or not to exist.
            this.ColumnExist = ColumnExistState.Unknown;
        }


        /// <summary>
        /// 设置属性的格式化类型。
        /// </summary>
        /// <param name="formatString"></param>
        public void SetFormatString(string formatString)
        {
            // This is the public way to set FormatString after construction.
            this.FormatString = formatString;
        }
    }
}

using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 列前端显示的格式化属性,一个字段可重复定义，可多次定义多种显示方式
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewTimeStampAttribute : ColumnViewFormatAttribute
    {
        /// <summary>
        /// 列前端显示的格式化属性
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="formatType">格式化显示类型</param>
        /// <param name="newLine">是否换行</param>
        public ColumnViewTimeStampAttribute(string columnName,
                                     DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss,
                                     bool newLine = true)
        {
            // Each "{{{{" yields "{{" in the result, so column CreateTime gives
            // "{{=Torlador.formatTimestamp(CreateTime,'…')}}<br>". The column name goes in
            // unquoted, as a script expression.
            FormatString = $"{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue()}')}}}}" + (newLine ? "<br>" : "");
        }

        /// <summary>
        /// 列前端显示的格式化属性
        /// </summary>
        /// <param name="labelName">前缀标签</param>
        /// <param name="columnName">列名</param>
        /// <param name="formatType">格式化显示类型</param>
        /// <param name="newLine">是否换行</param>
        public ColumnViewTimeStampAttribute(string labelName, string columnName,
                                     DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss,
                                     bool newLine = true)
        {
            // Same template as the single-name form, with labelName put verbatim in front of it.
            // An empty label gives the same result as that form.
            FormatString = $"{labelName}{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue()}')}}}}" + (newLine ? "<br>" : "");
        }

    }
}

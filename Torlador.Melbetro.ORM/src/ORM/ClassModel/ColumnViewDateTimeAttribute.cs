using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewDateTimeAttribute : ColumnViewFormatStringAttribute
    {
        public ColumnViewDateTimeAttribute(string columnName, DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss,
                                           bool newLine = true)
        {
            // Each quadrupled brace in the interpolated string yields a literal double brace, so
            // the output reads {{=Torlador.formatTimestamp(col,'fmt')}}. The template evaluates
            // that on the client, and newLine appends a <br>.
            FormatString=$"{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue()}')}}}}" + (newLine? "<br>": "");
        }

        /// <summary>
        /// The label is placed before the expression as is, with no separator added.
        /// </summary>
        public ColumnViewDateTimeAttribute(string labelName, string columnName, DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss,
                                           bool newLine = true)
        {
            FormatString=$"{labelName}{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue()}')}}}}" + (newLine? "<br>": "");
        }
    }
}

/*
 * Attaches a template fragment to a property that shows an enum column's text by passing the enum
 * type's full name and the column value to Torlador.enumText, appending <br> unless newLine is
 * false.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewEnumAttribute : ColumnViewFormatStringAttribute
    {
        public ColumnViewEnumAttribute(string columnName, Type enumType, bool newLine = true)
        {
            FormatString=$"{{{{=Torlador.enumText('{enumType.FullName}',{columnName}).innerHTML}}}}" + (newLine? "<br>": "");
        }

        public ColumnViewEnumAttribute(string labelName, string columnName, Type enumType, bool newLine = true)
        {
            // Same output, with labelName placed as literal text before the expression.
            FormatString=$"{labelName}{{{{=Torlador.enumText('{enumType.FullName}',{columnName}).innerHTML}}}}" + (newLine? "<br>": "");
        }
    }
}

/*
 * Marks a property as a foreign key into another model type. It names the key column, a format
 * string for the display text, the selector's title, grid columns and a filter. The short
 * constructor leaves GridColumns empty and Filter as an empty anonymous object; the long
 * constructor fills both.
 */
using Torlador.Melbetro.ORM.DBSchema;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ForeignerKeyAttribute : PropertyBaseAttribute
    {
        public string KeyColumn { get; set; } = "";
        public string TextColumnFormatString { get; set; } = "";

        public string SelectorTitle { get; set; }

        public Type ModelType { get; private set; }
        public bool IsStructToken { get; private set; }

        public string[] GridColumns { get; set; } = new string[0];

        /// <summary>
        /// Declared as object so it can hold an anonymous type. The long constructor replaces it
        /// with a single object that has FilterName, FilterOp and FilterValue, with "equals" as the
        /// default operator.
        /// </summary>
        public object Filter { get; set; } = new { };

        private ForeignerKeyAttribute()
        {
        }

        /// <summary>
        /// Defaults: the display text format is "{{=Title}}", the key column is "Id", the attribute
        /// is not a struct token, and the title is empty.
        /// </summary>
        public ForeignerKeyAttribute(Type modelType, string textColumnFormatString = "{{=Title}}", string keyColumn = "Id", bool isStructToken = false, string selectorTitle = "")
        {
            ModelType = modelType;
            KeyColumn = keyColumn;
            IsStructToken = isStructToken;
            TextColumnFormatString = textColumnFormatString;
            SelectorTitle = selectorTitle;
        }

        public ForeignerKeyAttribute(Type modelType, string textColumnFormatString, string keyColumn, bool isStructToken, string selectorTitle, string[] girdColumns, string filterMemberName = "", string filterOp = "equals", string filterValue = "")
        {
            ModelType = modelType;
            KeyColumn = keyColumn;
            IsStructToken = isStructToken;
            TextColumnFormatString = textColumnFormatString;
            SelectorTitle = selectorTitle;
            // A null column list becomes an empty array, so this constructor never leaves
            // GridColumns null.
            GridColumns = girdColumns == null ? new string[0] : girdColumns;
            Filter = new { FilterName = filterMemberName, FilterOp = filterOp, FilterValue = filterValue };
        }
    }
}

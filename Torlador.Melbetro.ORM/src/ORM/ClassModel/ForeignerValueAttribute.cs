/*
 * Marks a property whose value is taken from a column of another model type. It records the
 * selector title, the grid columns and a filter used when choosing the source row.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.DBSchema;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignerValueAttribute : PropertyBaseAttribute
    {
        public string ValueColumn { get; set; } = "";
        public Type ModelType { get; set; }
        
        public string SelectorTitle { get; set; }

        public string[] GridColumns { get; set; } = new string[0];

        public object Filter { get; set; } = new { };

        private ForeignerValueAttribute() : base()
        {
        }

        public ForeignerValueAttribute(Type modelType, string valueColumn, string selectorTitle, string[] girdColumns, string filterMemberName = "", string filterOp = "equals", object filterValue = null)
        {
            ModelType = modelType;
            ValueColumn = valueColumn;
            SelectorTitle = selectorTitle;
            GridColumns = girdColumns == null ? new string[0] : girdColumns;
            // Unlike ForeignerKeyAttribute, Filter here is a one-element array that wraps the
            // filter object. FilterValue is stored as its ToString() text, so 5 becomes "5"; null
            // stays null.
            Filter = new object[]{ new { FilterName = filterMemberName, FilterOp = filterOp, FilterValue = filterValue == null ? null : filterValue.ToString() } };
        }
    }
}

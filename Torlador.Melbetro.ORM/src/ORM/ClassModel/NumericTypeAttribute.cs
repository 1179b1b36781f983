/*
 * Declares a numeric column on a property with a length and a scale, and fixes DataType to
 * Numeric. The static pair lists the parameter types of the eight-argument constructor. It also
 * builds the matching values in the same order from an ITableField plus a scale the caller
 * supplies.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NumericTypeAttribute : TableFieldAttribute, INumericType, IDataType
    {
        /// <summary>
        /// Returns false for every numeric column.
        /// </summary>
        public override bool IsViewField { get { return false; } }

        [TextAttribute("基础类型", LangCode.zh_CN)]
        public override BaseDataType DataType
        {
            get;
            protected set;
        } = BaseDataType.Numeric;
        /// <summary>
        /// Defaults are length 10, scale 2 and default value 0.0. Scale is set here because the
        /// base constructor does not take it.
        /// </summary>
        public NumericTypeAttribute(string columnName, string caption, int columnIndex = 0, int length = 10, int scale = 2, double defaultValue = 0.0, bool notNull = false, bool unique = false)
            : base(columnName, caption, length, defaultValue, columnIndex, notNull, unique)
        {
            Scale = scale;
        }

        /// <summary>
        /// The form the older DB job scheduler's (015, built in 001) models use: column, name, caption, order, length, scale (none unless given; the name is not kept)
        /// </summary>
        public NumericTypeAttribute(string columnName, string name, string caption, int columnIndex, int length, int scale = 0)
            : this(columnName, caption, columnIndex, length, scale) { }

        public static Type[] GetConstructorArgumentsType() {
            // Scale is fifth in the list, before the double default value, matching the main
            // constructor's parameter order.
            return new Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(int), typeof(double), typeof(bool), typeof(bool) };
        }

        public static object[] GetConstructorArgumentsValue(ITableField field, int scale = 2) {
            // A null DefaultValue becomes 0.0. Otherwise it must be a boxed double, because the
            // unboxing cast throws for a boxed int or decimal. Scale defaults to 2 and is not read
            // from the field.
            return new object[] { field.ColumnName, field.Caption, field.ColumnIndex, field.Length, scale, field.DefaultValue == null ? 0.0 : (double)field.DefaultValue, field.NotNull, field.Unique };
        }
    }
}

/*
 * Declares an integer table column on a property. It adds an identity flag to the shared field
 * settings and fixes DataType to Int. GetConstructorArgumentsType and GetConstructorArgumentsValue
 * describe the eight-argument constructor as a type array and a value array. The two arrays line
 * up position by position with that constructor's parameters, so a field read from an ITableField
 * can be expressed as this attribute's arguments.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;
using System.ComponentModel;
using Torlador.Melbetro.ORM.DBSchema;


namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IntegerTypeAttribute : TableFieldAttribute, IIntegerType, IDataType
    {
        private bool _identity;

        /// <summary>
        /// Returns false for every integer column.
        /// </summary>
        public override bool IsViewField { get { return false; } }


        #region Model无关属性

        [TextAttribute("是否自增", LangCode.zh_CN)]
        public bool Identity
        {
            get { return _identity; }
            set { _identity = value; }
        }
        #endregion

        [TextAttribute("基础类型", LangCode.zh_CN)]
        public override BaseDataType DataType
        {
            get;
            protected set;
        } = BaseDataType.Int;
        /// <summary>
        /// Defaults are length 10 and default value 0. The base constructor takes length and
        /// defaultValue before columnIndex, which is a different order from this constructor's
        /// parameters.
        /// </summary>
        public IntegerTypeAttribute(string columnName, string caption, int columnIndex = 0, int length = 10, int defaultValue = 0, bool identity = false, bool notNull = false, bool unique = false)
            : base(columnName, caption, length, defaultValue, columnIndex, notNull, unique)
        {
            Identity = identity;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// The form the ClientLogger plug-in's (012) models use: the field's remark after identity
        /// </summary>
        public IntegerTypeAttribute(string columnName, string caption, int columnIndex, int length, int defaultValue, bool identity, string remark, bool notNull = false, bool unique = false)
            : this(columnName, caption, columnIndex, length, defaultValue, identity, notNull, unique)
        {
            Remark = remark;
        }

        /// <summary>
        /// The form the older DB job scheduler's (015, built in 001) models use: column, name, caption, order, length (the name is not kept)
        /// </summary>
        public IntegerTypeAttribute(string columnName, string name, string caption, int columnIndex, int length)
            : this(columnName, caption, columnIndex, length) { }

        /// <summary>
        /// Order is column name, caption, column index, length, default value, identity, not-null,
        /// unique.
        /// </summary>
        public static Type[] GetConstructorArgumentsType() {
            return new Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(int), typeof(bool), typeof(bool), typeof(bool) };
        }
        public static object[] GetConstructorArgumentsValue(ITableField field, bool identity = false)
        {
            // A null DefaultValue becomes 0. A non-null value must be a boxed int, because the
            // unboxing cast throws for any other boxed type, such as a long or a string. The
            // identity flag comes from the caller, not from the field.
            return new object[] { field.ColumnName, field.Caption, field.ColumnIndex, field.Length, field.DefaultValue == null? 0 : (int)field.DefaultValue, identity, field.NotNull, field.Unique };
        }
    }
}

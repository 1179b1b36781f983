using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.ComponentModel;


namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    /// <summary>
    /// Column Model
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringTypeAttribute : TableFieldAttribute, IStringType, IDataType
    {
        private StringFormatType _format;

        public override bool IsViewField { get { return false; } }

        #region Model无关的属性

        /// <summary>
        /// 输出格式
        /// </summary>
        [Browsable(true)]
        [TextAttribute("输出格式", LangCode.zh_CN)]
        public StringFormatType Format
        {
            get { return _format; }
            set { _format = value; }
        }
        #endregion

        [TextAttribute("基础类型", LangCode.zh_CN)]
        public override BaseDataType DataType
        {
            get;
            protected set;
        } = BaseDataType.String;
        /// <summary>
        /// Length defaults to 256 and a null format means StringFormatType.None.
        /// </summary>
        public StringTypeAttribute(string columnName, string caption, int columnIndex = 0, int length = 256, string defaultValue = "", StringFormatType format = StringFormatType.None, bool notNull = false, bool unique = false)
            : base(columnName, caption, length, defaultValue, columnIndex, notNull, unique)
        {
            // Any length below 1 throws before the format is stored.
            if (length < 1)
            {
                throw new Exception(String.Format(" type is Stirng, length must be more than 1 ."));
            }
            _format = format;
        }

        /// <summary>
        /// The form the Logger plug-in's (016) models use: only the length (dbType); the column is named after the property
        /// </summary>
        public StringTypeAttribute(int dbType) : this("", "", 0, dbType) { }

        /// <summary>
        /// The form the ClientLogger plug-in's (012) models use: the field's remark after the format
        /// </summary>
        public StringTypeAttribute(string columnName, string caption, int columnIndex, int length, string defaultValue, StringFormatType format, string remark, bool notNull = false, bool unique = false)
            : this(columnName, caption, columnIndex, length, defaultValue, format, notNull, unique)
        {
            Remark = remark;
        }

        /// <summary>
        /// The form the System.Web layer's (001) models use: the column alone (caption, order and length set by name)
        /// </summary>
        public StringTypeAttribute(string columnName) : this(columnName, "") { }

        /// <summary>
        /// The form the older DB job scheduler's (015, built in 001) models use: column, name, caption, order, length (the name is not kept)
        /// </summary>
        public StringTypeAttribute(string columnName, string name, string caption, int columnIndex, int length)
            : this(columnName, caption, columnIndex, length) { }

        /// <summary>
        /// Must mirror the constructor's parameter order exactly: name, caption, index, length,
        /// default, format, notNull, unique.
        /// </summary>
        public static Type[] GetConstructorArgumentsType()
        {
            return new[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(string), typeof(StringFormatType), typeof(bool), typeof(bool) };
        }
        public static object[] GetConstructorArgumentsValue(ITableField field, StringFormatType format = StringFormatType.None)
        {
            // A null default becomes "". A non-string default throws on the cast.
            return new object[] { field.ColumnName, field.Caption, field.ColumnIndex, field.Length, field.DefaultValue == null ? "" : (string)field.DefaultValue, format, field.NotNull, field.Unique };
        }

    }
}

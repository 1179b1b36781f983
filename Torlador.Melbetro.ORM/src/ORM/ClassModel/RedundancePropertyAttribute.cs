/*
 * Declares a redundant column whose stored value depends on other properties. Every constructor
 * sets IsRedundance, leaves ColumnExist as Unknown, and sets the length after the three-argument
 * base constructor has applied its own length of 200. The forms differ in what they store: a
 * string built from a format or template string, a plain column of a given type with no format, or
 * a numeric column with a length and a scale.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 存储数据依赖于外部属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RedundancePropertyAttribute : TableFieldAttribute
    {
        /// <summary>
        /// Returns false for every redundant column.
        /// </summary>
        public override bool IsViewField { get { return false; } }        

        /// <summary>
        /// Not fixed here; each constructor chooses it: String for the format forms, the caller's
        /// type for the typed form, and Numeric for the scale form.
        /// </summary>
        public override BaseDataType DataType { get; protected set; }
        public string FormatString { get; protected set; }

        public bool IsTemplateString { get; private set; }

        /// <summary>
        /// Format form: a String column of length 300 unless another length is given. isTemplate
        /// records whether the format string is a template.
        /// </summary>
        public RedundancePropertyAttribute(string columnName, string caption, int columnIndex, string formatString, bool isTemplate = false, int length = 300)
            : base(columnName, caption, columnIndex)
        {
            IsRedundance = true;
            ColumnExist = ColumnExistState.Unknown;
            FormatString = formatString;
            IsTemplateString = isTemplate;
            DataType = BaseDataType.String;
            Length = length;
        }

        // the form the SAAS part's (023) models use: a format string and its length
        public RedundancePropertyAttribute(string columnName, string caption, int columnIndex, string formatString, int length)
            : this(columnName, caption, columnIndex, formatString, false, length)
        {
        }

        // the form the Admin plug-in's (011) view uses: name and caption only (length set with Width)
        public RedundancePropertyAttribute(string columnName, string caption)
            : this(columnName, caption, 0)
        {
        }

        /// <summary>
        /// Typed form without a format: FormatString is null and the type defaults to String. The
        /// two-argument constructor also resolves here, which gives a String column at index 0 with
        /// length 300.
        /// </summary>
        public RedundancePropertyAttribute(string columnName, string caption, int columnIndex, 
            int length = 300,
            BaseDataType dataType = BaseDataType.String)
            : base(columnName, caption, columnIndex)
        {
            IsRedundance = true;
            ColumnExist = ColumnExistState.Unknown;
            FormatString = null;
            DataType = dataType; 
            Length = length;
        }

        /// <summary>
        /// Numeric form: the type is Numeric with the given length and scale, and there is no
        /// format string.
        /// </summary>
        public RedundancePropertyAttribute(
            string columnName, 
            string caption, 
            int columnIndex, 
            int length, 
            int scale)
            : base(columnName, caption, columnIndex)
        {
            IsRedundance = true;
            ColumnExist = ColumnExistState.Unknown;
            FormatString = null; 
            DataType = BaseDataType.Numeric;
            Length = length;
            Scale = scale;
        }

        public void SetFormatString(string formatString)
        {
            // Null or empty input throws ArgumentNullException, so a successful call always leaves
            // FormatString non-empty.
            if(string.IsNullOrEmpty(formatString))
            {
                throw new ArgumentNullException(nameof(formatString));
            }
            FormatString = formatString;
        }
    }
}

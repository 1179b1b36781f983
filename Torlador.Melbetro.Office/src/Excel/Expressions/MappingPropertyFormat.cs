/*
 * Normalises values passing between spreadsheet text and entity properties. InputFormat cleans
 * incoming text according to the property's underlying type, with Nullable unwrapped, before
 * MappingProperty.SetValue parses it. One OutputFormat overload works by property type and always
 * returns a string. The other works by FormatType and returns decimal, DateTime, string or null
 * for the writer to place in a cell.
 */
using System;

#pragma warning disable CS8509

namespace Torlador.Melbetro.Office.Excel.Expressions
{
    /// <summary>
    /// 映射属性格式化工具
    /// </summary>
    public class MappingPropertyFormat
    {
        #region 输入格式化
        /// <summary>
        /// Empty text, "N/A", "Infinite" and "--" become null, so the property is cleared. Any
        /// other text passes through unchanged for later parsing.
        /// </summary>
        private static object? InputNumberFormat(string amazonNumber)
        {
            if (string.IsNullOrEmpty(amazonNumber))
                return null;
            if (amazonNumber == "N/A" || amazonNumber == "Infinite" || amazonNumber == "--")
                return null;
            return amazonNumber;
        }
        
        /// <summary>
        /// Turns a trailing Pacific zone abbreviation into a numeric offset, e.g. "10:00 PDT"
        /// becomes "10:00 -0700". The text must be non-null because EndsWith is called on it.
        /// </summary>
        private static object InputDateTimeFormat(string dateTime)
        {
            if (dateTime.EndsWith("PDT"))
            {
                dateTime = dateTime.Replace("PDT", "-0700");
            }
            if (dateTime.EndsWith("PST"))
            {
                dateTime = dateTime.Replace("PST", "-0800");
            }
            return dateTime;
        }
        
        /// <summary>
        /// Excel输入格式化
        /// </summary>
        public static object? InputFormat(Type callingType, string inputValue)
        {
            // Unwrapping first lets int?, decimal?, double? and DateTime? get the same handling as
            // their plain types. Other numeric types such as long fall through unchanged.
            callingType = GetBasicType(callingType!);
            if (callingType == typeof(int)
                || callingType == typeof(decimal)
                || callingType == typeof(double))
            {
                return InputNumberFormat(inputValue);
            }
            else if (callingType == typeof(DateTime))
            {
                return InputDateTimeFormat(inputValue);
            }
            else
            {
                return inputValue;
            }
        }
        
        /// <summary>
        /// For example, typeof(decimal?) returns typeof(decimal); non-Nullable types come back as
        /// given.
        /// </summary>
        private static Type GetBasicType(Type callingType)
        {
            if (callingType.IsGenericType && callingType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                callingType = Nullable.GetUnderlyingType(callingType)!;
            }
            return callingType;
        }
        #endregion
        
        #region 输出格式化
        /// <summary>
        /// Excel输出格式化
        /// </summary>
        public static string OutputFormat(Type callingType, object? outputValue, bool allowEmpty)
        {
            // Null becomes an empty string, DateTime uses the "d" short date pattern of the
            // current culture, and everything else uses its ToString.
            callingType = GetBasicType(callingType!);
            
            if (outputValue == null)
            {
                return string.Empty;
            }
            else if (callingType == typeof(DateTime))
            {
                return OutPutDateTimeFormat(outputValue);
            }
            else
            {
                return $"{outputValue}";
            }
        }
        
        /// <summary>
        /// Decimal-like kinds parse the value's text as decimal, counting null as 0. When
        /// allowEmpty is true, zero becomes null so the cell stays blank, e.g. 0 gives null and
        /// "12.50" gives 12.50m. Unparsable text throws.
        /// </summary>
        public static object? OutputFormat(FormatType formatType, object? outputValue, bool allowEmpty)
        {
            switch (formatType)
            {
                case FormatType.Decimal:
                case FormatType.Usd:
                case FormatType.Gbp:
                case FormatType.Cny:
                case FormatType.Percentage:
                case FormatType.Eur:
                case FormatType.Mxn:
                    var decimalValue = outputValue == null ? 0 : decimal.Parse(outputValue.ToString()!);
                    return allowEmpty && decimalValue == 0 ? null : decimalValue;
                case FormatType.Int:
                    var intValue = outputValue == null ? 0 : int.Parse(outputValue.ToString()!);
                    // The cast gives both branches one type, so an int such as 7 is returned as
                    // decimal 7.
                    return allowEmpty && intValue == 0 ? null : (decimal?)intValue;
                case FormatType.Ymd:
                case FormatType.Mdy:
                    // Ymd and Mdy are handled identically here: both parse the value's text into a
                    // DateTime.
                    return outputValue == null ? null : DateTime.Parse(outputValue.ToString()!);
                case FormatType.String:
                    return outputValue == null ? string.Empty : $"{outputValue}";
                default:
                    // Reached only by numeric values outside the declared members, since every
                    // named FormatType has a case above.
                    return string.Empty;
            }
        }
        
        private static string OutPutDateTimeFormat(object? outputValue)
        {
            if (outputValue == null)
            {
                return string.Empty;
            }
            else
            {
                return $"{outputValue:d}";
            }
        }
        #endregion

    }
}

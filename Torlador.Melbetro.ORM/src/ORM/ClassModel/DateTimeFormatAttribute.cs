using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using System;
using System.ComponentModel;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 修饰属性，描述日期型属性的格式化方式
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateTimeFormatAttribute : Attribute
    {
        /// <summary>
        /// 日期格式化字符串
        /// </summary>
        [Text("格式化字符")]
        [Browsable(true)]
        public string FormatString
        {
            get { return _formatString; }
            set { _formatString = value; }
        }
        /// <summary>
        /// "HH" is the 24-hour clock, so 13:05 prints as 13:05.
        /// </summary>
        private string _formatString = "yyyy-MM-dd HH:mm:ss";


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="formatString">日期格式化字符串</param>
        public DateTimeFormatAttribute(string formatString = "yyyy-MM-dd HH:mm:ss")
        {
            this.FormatString = formatString;
        }


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="formatType">日期格式化类型，在数据类型里提前设置好的常用日期格式化字符集合</param>
        public DateTimeFormatAttribute(DateTimeFormatType formatType)
        {
            // The preset enum value is converted to its format string through GetValue.
            this.FormatString = formatType.GetValue();
        }
    }
}

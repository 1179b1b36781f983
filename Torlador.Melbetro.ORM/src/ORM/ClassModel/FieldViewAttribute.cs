/*
 * Property attributes that describe a field's input control and its links to other fields.
 * FieldViewAttribute keeps a control type, a format string and a JSON config parsed from a string.
 * LinkageFieldAttribute can be repeated on one property, and each instance names a field that
 * reacts when this one changes.
 */
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using System;
using System.Text.Json;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldViewAttribute : System.Attribute
    {
        #region 属性

        /// <summary>
        /// Null when no config string is given. It also stays null when parsing throws, because the
        /// exception is caught before the assignment happens.
        /// </summary>
        public Torlador.Melbetro.Core.JsonObject Config { get; set; }
        public string XType { get; set; } = "";
        public string FormatString { get; set; } = "";
        #endregion

        #region 构造函数
        /// <summary>
        /// 字段的输入控件
        /// </summary>
        /// <param name="xtype">ext中的组件名称，如datetimefield</param>
        public FieldViewAttribute(string xtype = "text") : this(xtype, "", null)
        {

        }
        /// <param name="xtype"></param>
        /// <param name="config">ext中配置的json JObject</param>
        public FieldViewAttribute(string xtype, string config) : this(xtype, "", config)
        {

        }
        /// <param name="xtype"></param>
        /// <param name="formatString"></param>
        /// <param name="config">ext中配置的json JObject</param>
        public FieldViewAttribute(string xtype, string formatString, string config)
        {
            // The two-string constructor sends its second argument to config, not to FormatString.
            // A call with two strings therefore sets the config and leaves FormatString empty.
            XType = xtype;
            FormatString = formatString;
            try
            {
                Config = string.IsNullOrEmpty(config) ? null : JsonHelper.FormatJsonString(config, JsonSerializerDefaults.Web);
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }


    /// <summary>
    /// AllowMultiple lets one property drive several target fields, with one attribute per target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class LinkageFieldAttribute : Attribute
    {
        /// <summary>
        /// The setter is private and the shown constructor never assigns it, so every instance
        /// reports onchange.
        /// </summary>
        public string EventName { get; private set; } = "onchange";

        public string TargetField { get; set; }


        public string ValueMemberName { get; set; } = "";

        /// <param name="targetField">发生联动的字段</param>
        /// <param name="valueMember">如果联动的字段不是字段本身的值，可以通过属性指定</param>
        public LinkageFieldAttribute(string targetField, string valueMember)
        {
            TargetField = targetField;
            // An empty valueMember is kept as empty, the same as the property initializer's value.
            ValueMemberName = valueMember;
        }
    }


}

/*
 * Property attributes that tell a list view how to render a column. ColumnViewAttribute and its
 * subclasses hold an alignment, a control type, a JSON config parsed from a string and a
 * FormatString template, with helpers that build timestamp and enum templates.
 * ColumnViewFormatFunctionAttribute holds raw JavaScript. ColumnViewFormatControlAttribute and its
 * subclasses instead build a Code string that calls a Torlador client function with comma-joined
 * arguments. That function renders a button, link, label, timestamp, enum text or spacing. Every
 * string is assembled in the constructor, so it is fixed once the attribute instance exists.
 */
using System;
using System.Data;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using System.Text.Json;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    /// <summary>
    /// Abstract, so only subclasses can be applied. All its constructors end in the four-argument
    /// one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ColumnViewAttribute : Attribute
    {
        /// <summary>
        /// Null unless a non-empty config string parses. A parse exception is caught and leaves it
        /// null.
        /// </summary>
        public JsonObject Config { get; set; }

        public TextAlign Align { get; set; } = TextAlign.Left;
        public string XType { get; set; } = "";
        /// <summary>
        /// ${PropertyName}列表中该列显示的格式化字符串 例如{{=Torlador.formatMoney({money},3)}}
        /// </summary>
        public string FormatString { get; set; } = "";

        /// <summary>
        /// Resolves to the four-argument constructor with an empty format and an empty control
        /// type, because a TextAlign cannot bind to the all-string overload.
        /// </summary>
        public ColumnViewAttribute(TextAlign textAlign = TextAlign.Left)
            : this("", textAlign, "")
        {

        }

        public ColumnViewAttribute(string xtype, string config)
            : this("", TextAlign.Left, xtype, config)
        {

        }

        public ColumnViewAttribute(string formatString, string xtype, string config)
            : this(formatString, TextAlign.Left, xtype, config)
        {

        }
        /// <summary>
        /// ${PropertyName}列表中该列显示的格式化字符串 例如{{=Torlador.formatMoney({money},3)}}
        /// </summary>
        /// <param name="formatString">列表中该列显示的格式化字符串 例如{{=Torlador.formatMoney({money},3)}}</param>
        /// <param name="textAlign">该列文本对齐方式</param>
        /// <param name="xtype"></param>
        /// <param name="config"></param>
        public ColumnViewAttribute(string formatString, TextAlign textAlign = TextAlign.Left, string xtype = "", string config = null)
        {
            // Config is assigned last, so a failed parse does not undo FormatString, Align or
            // XType.
            FormatString = formatString;
            Align = textAlign;
            XType = xtype;

            try
            {
                Config = string.IsNullOrEmpty(config) ? null : JsonHelper.FormatJsonString(config, JsonSerializerDefaults.Web);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// AllowMultiple is false, so a property gets one control type and one config.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnViewXtypeAttribute : ColumnViewAttribute
    {
        /// <summary>
        /// 列表中该列显示的格式化字符串 例如{{Torlador.formatMoney(value,3)}}
        /// </summary>
        /// <param name="textAlign">该列文本对齐方式</param>
        public ColumnViewXtypeAttribute(TextAlign textAlign = TextAlign.Left)
            : base("", textAlign, "", null)
        {

        }

        /// <summary>
        /// 列 json 结构
        /// </summary>
        public ColumnViewXtypeAttribute(string xtype, string config)
            : base("", TextAlign.Left, xtype, config)
        {
        }
        /// <summary>
        /// xtype 对应 JSON Config 
        /// formatString 格式化字符串
        /// </summary>
        /// <param name="xtype"></param>
        /// <param name="formatString"></param>
        /// <param name="textAlign"></param>
        /// <param name="config"></param>
        public ColumnViewXtypeAttribute(string xtype, string formatString, TextAlign textAlign = TextAlign.Left, string config = "")
            : base(formatString, textAlign, xtype, config)
        {
        }

        /// <summary>
        /// 这一列显示的 格式化字符串
        /// </summary>
        /// <param name="formatType"></param>
        public ColumnViewXtypeAttribute(DateTimeFormatType formatType)
            : this("timestamp", formatType.GetValue(""), TextAlign.Center, "")
        {

        }

        /// <summary>
        /// A call with only a format type binds to the one-argument constructor above, because C#
        /// prefers the overload that needs no default values. Both give a centred timestamp
        /// control, the format type's text as FormatString, and no config.
        /// </summary>
        public ColumnViewXtypeAttribute(DateTimeFormatType formatType, TextAlign textAlign = TextAlign.Center, string xtype = "timestamp")
            : this(xtype, formatType.GetValue(""), textAlign, "")
        {

        }


    }
    /// <summary>
    /// Repeatable and inherited, so several template fragments can sit on one property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewFormatStringAttribute : ColumnViewAttribute
    {
        /// <summary>
        /// Goes through the TextAlign constructor, so XType stays empty rather than template.
        /// Subclasses that chain here write FormatString themselves.
        /// </summary>
        protected ColumnViewFormatStringAttribute() : base(TextAlign.Left)
        {

        }


        /// <summary>
        /// Fixes the control type as template and leaves config null.
        /// </summary>
        public ColumnViewFormatStringAttribute(string formatString, TextAlign textAlign = TextAlign.Left)
            : base(formatString, textAlign, "template")
        {


        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewFSDateTimeAttribute : ColumnViewFormatStringAttribute
    {
        /// <summary>
        /// Chains implicitly to the protected constructor, so XType stays empty and Align stays
        /// Left. Only FormatString is built here.
        /// </summary>
        public ColumnViewFSDateTimeAttribute(string columnName, DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss_fff, bool newLine = true)
        {
            // Doubled braces are escaping, so the output is
            // {{=Torlador.formatTimestamp(col,'fmt')}}, optionally followed by <br>. Example:
            // column "t" with newLine gives {{=Torlador.formatTimestamp(t,'fmt')}}<br>.
            this.FormatString = $"{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue("")}')}}}}" + (newLine ? "<br>" : "");
        }

        public ColumnViewFSDateTimeAttribute(string labelName, string columnName, DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss_fff, bool newLine = true)
        {
            // The label is prepended as given, before the opening braces. For example, a label
            // Created: with column t starts the template with Created:
            // {{=Torlador.formatTimestamp(t,.
            this.FormatString = $"{labelName}{{{{=Torlador.formatTimestamp({columnName},'{formatType.GetValue("")}')}}}}" + (newLine ? "<br>" : "");
        }
    }
    /// <summary>
    /// 视图列格式化器
    /// {{=Torlador.formatMoney({money},3)}}
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewFSEnumAttribute : ColumnViewAttribute
    {
        /// <summary>
        /// For an enum nested in a class, FullName contains a plus sign, and it appears as is
        /// inside the quoted key.
        /// </summary>
        public ColumnViewFSEnumAttribute(string columnName, Type enumType, bool newLine = true) : base(TextAlign.Left)
        {
            // Emits {{=Torlador.enumText('Full.Type.Name',col).innerHTML}}. The enum is identified
            // by its .NET FullName, so renaming or moving the enum changes the client-side key.
            this.FormatString = $"{{{{=Torlador.enumText('{enumType.FullName}',{columnName}).innerHTML}}}}" + (newLine ? "<br>" : "");
        }

        public ColumnViewFSEnumAttribute(string labelName, string columnName, Type enumType, bool newLine = true) : base(TextAlign.Left)
        {
            // Same template with the label text prepended as given.
            this.FormatString = $"{labelName}{{{{=Torlador.enumText('{enumType.FullName}',{columnName}).innerHTML}}}}" + (newLine ? "<br>" : "");
        }
    }


    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnViewFormatFunctionAttribute : Attribute
    {
        /// <summary>
        /// Holds the JavaScript exactly as passed. AllowMultiple is false, so one function per
        /// property.
        /// </summary>
        public string FormatFunction { get; protected set; } = "";

        /// <param name="functionCode">Javascript Code</param>
        public ColumnViewFormatFunctionAttribute(string functionCode)
        {
            this.FormatFunction = functionCode;
        }
    }
    /// <summary>
    /// 视图列格式化器
    /// onclick='Torlador.create("sss.ss.ss.Command",{keyName:"${Key}"}).execute();'
    /// ${Key} 代表一行中某字段的值
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFormatControlAttribute : Attribute
    {
        /// <summary>
        /// Control rendered as a client call. Code is Torlador.name(arg1,arg2,...) with the args
        /// joined by commas unquoted, so each arg must already be a JavaScript literal or
        /// expression.
        /// </summary>
        public string Name { get; protected set; } = "";
        public string Text { get; protected set; } = "";
        /// <summary>
        /// The complete call expression built by the public constructor. It is empty when the
        /// protected constructor is used.
        /// </summary>
        public string Code { get; protected set; } = "";

        protected ColumnViewFormatControlAttribute()
        {
        }

        /// <summary>
        /// string.Join turns a null element of args into nothing between its commas. With no args
        /// the call has empty parentheses.
        /// </summary>
        public ColumnViewFormatControlAttribute(string name, params string[] args)
        {
            this.Name = name;
            // Example: name "text" with args "\"v\"", "null", "''" gives
            // Torlador.text("v",null,'').
            this.Code = $"Torlador.{name}({string.Join(',', args)})";
        }
    }

    /// <summary>
    /// Each constructor produces Torlador.button(text,function(evt){...},null,null,config,tip).
    /// Text, config and tip go in unquoted, so a caption must be passed as a JavaScript string
    /// literal, quotes included.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNButtonAttribute : ColumnViewFormatControlAttribute
    {
        /// <summary>
        /// exeCode=function(evt){alert($evt)}
        /// 
        /// </summary>
        /// <param name="tip"></param>
        /// <param name="exeCode"></param>
        public ColumnViewFNButtonAttribute(string text, string exeCode, string config = "null", string tip = "")
            : base("button", text, "function(evt){" + exeCode + "}", "null", "null", config, tip)
        {
        }

        /// <summary>
        /// With four string arguments C# binds to the exeCode constructor above, because it needs
        /// no default values. This service form is reached only with five or six arguments.
        /// Example: serviceName svc.del, args {id:1} and successExeCode reload() give
        /// function(evt){Torlador.app.$request('svc.del',{id:1}).then(function (resp) { reload()
        /// });}.
        /// </summary>
        public ColumnViewFNButtonAttribute(string text, string serviceName, string args, string successExeCode, string config = "null", string tip = "")
            : base("button", text, $"function(evt){{Torlador.app.$request('{serviceName}',{args}).then(function (resp) {{ {successExeCode} }});}}", "null", "null", config, tip)
        {
        }



    }
    /// <summary>
    /// Same arguments and overload rule as the button, with link as the client function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNLinkAttribute : ColumnViewFormatControlAttribute
    {
        /// <summary>
        /// exeCode=function(evt){alert($evt)}
        /// 
        /// </summary>
        /// <param name="tip"></param>
        /// <param name="exeCode"></param>
        public ColumnViewFNLinkAttribute(string text, string exeCode, string config = "null", string tip = "")
            : base("link", text, "function(evt){" + exeCode + "}", "null", "null", config, tip)
        {
        }

        public ColumnViewFNLinkAttribute(string text, string serviceName, string args, string successExeCode, string config = "null", string tip = "")
            : base("link", text, $"function(evt){{Torlador.app.$request('{serviceName}',{args}).then(function (resp) {{ {successExeCode} }});}}", "null", "null", config, tip)
        {
        }


    }
    /// <summary>
    /// Produces Torlador.label(text,config,tip) with no function wrapper. Text must be a literal
    /// the client can read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNLabelAttribute : ColumnViewFormatControlAttribute
    {

        /// <summary>
        /// 把有效的 html 放在这里
        /// </summary>
        /// <param name="tip"></param>
        public ColumnViewFNLabelAttribute(string text, string config = "null", string tip = "")
            : base("label", text, config, tip)
        {

        }
    }
    /// <summary>
    /// The tip default is the two-character literal '' so the call ends with an empty JavaScript
    /// string. For example, text 'a' gives Torlador.text('a',null,'').
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNTextAttribute : ColumnViewFormatControlAttribute
    {

        /// <summary>
        /// 输出 $value
        /// text("${Value}", "null", "'title hint'");
        /// </summary>
        public ColumnViewFNTextAttribute(string text, string config = "null", string tip = "''")
            : base("text", text, config, tip)
        {

        }
    }
    /// <summary>
    /// The name is passed unquoted as the column expression. It is followed by the format type's
    /// text in single quotes, then config.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNTimestampAttribute : ColumnViewFormatControlAttribute
    {

        /// <summary>
        /// Passes the format type's text as an argument, in single quotes.
        /// </summary>
        public ColumnViewFNTimestampAttribute(string name, DateTimeFormatType formatType = DateTimeFormatType.yyyy_MM_dd_HH_mm_ss_fff, string config = null)
            : base("formatTimestamp", name, "'" + formatType.GetValue("") + "'", config)
        {
        }
    }
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNNobrAttribute : ColumnViewFormatControlAttribute
    {
        /// <summary>
        /// Produces Torlador.nobr(text,config).
        /// </summary>
        public ColumnViewFNNobrAttribute(string text, string config = null)
            : base("nobr", text, config)
        {

        }
    }
    /// <summary>
    /// Example: column status and an enum whose FullName is Demo.State give
    /// Torlador.enumText('Demo.State',status).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewFNEnumAttribute : ColumnViewFormatControlAttribute
    {
        /// <summary>
        /// Arguments are the enum FullName in single quotes, as the client lookup takes it, and
        /// then the column, unquoted.
        /// </summary>
        public ColumnViewFNEnumAttribute(string columnName, Type enumType) : base("enumText", "'" + enumType.FullName + "'", columnName)
        {

        }
    }
    /// <summary>
    /// No arguments, so Code is Torlador.newLine().
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNNewLineAttribute : ColumnViewFormatControlAttribute
    {
        public ColumnViewFNNewLineAttribute()
            : base("newLine")
        {

        }
    }

    /// <summary>
    /// The count goes in as a bare number. For example, 4 gives Torlador.blankspace(4,config).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNBlankspaceAttribute : ColumnViewFormatControlAttribute
    {
        /// <param name="count">空格数量</param>
        public ColumnViewFNBlankspaceAttribute(int count, string config = null)
            : base("blankspace", count.ToString(), config)
        {

        }
    }
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnViewFNSubListAttribute : ColumnViewFormatControlAttribute
    {
        /// <summary>
        /// The model code is looked up when the attribute is built, through a direct cast to
        /// ITypeOperation. If MyType.GetType returns an object of another type, that cast throws
        /// InvalidCastException at that point. Text is the first argument of Torlador.link, and the
        /// function opens a list dialog for that code.
        /// </summary>
        public ColumnViewFNSubListAttribute(string text, Type subObjectType, string fkFieldName)
                : base("link", text, "function(evt){Torlador.create('Torlador.zen.trusted.BizListDialog',{ modelCode:'" + ((ITypeOperation)MyType.GetType(subObjectType, false)).Code + "'}).showDialog(); }")
        {

        }
    }


}

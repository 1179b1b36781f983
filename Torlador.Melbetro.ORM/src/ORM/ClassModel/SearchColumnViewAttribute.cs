/*
 * Repeatable class attribute, not inherited, that declares one search input for a model's list:
 * its control type, label, width, group, operator and the columns it searches. Every constructor
 * chains into the last one. When not given, the control defaults to text, the width to 260 and the
 * operator to Like. A single column name is wrapped in a one-element array.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using System;
using System.Text.Json;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class SearchColumnViewAttribute : Attribute
    {

        public string Group { get; set; } = "default";

        public string XType { get; set; }
        public string Label { get; set; }
        public int Width { get; set; }

        /// <summary>
        /// ext 相关配置在这里 config json object
        /// </summary>
        public JsonObject Config { get; set; } = new JsonObject();
        /// <summary>
        /// 查询方式
        /// </summary>
        public OperatorType Op { get; set; }

        /// <summary>
        /// Holds one name for the single-column overloads. Otherwise it holds the caller's array,
        /// assigned by reference, so one input can search several columns.
        /// </summary>
        public string[] DataIndex { get; set; }

        #region 构造函数
        /// <summary>
        /// Takes the label before the name and the control type third. The primary constructor
        /// instead starts with the control type.
        /// </summary>
        public SearchColumnViewAttribute(string label, string name, string xtype = "text", int width = 260, string group = "default")
            : this(xtype, label, width, new string[] { name }, OperatorType.Like, null, group)
        {

        }

        public SearchColumnViewAttribute(string label, string name, int width = 260, string group = "default")
            : this("text", label, width, new string[] { name }, OperatorType.Like, null, group)
        {

        }

        public SearchColumnViewAttribute(string xtype, string label, string name, int width, OperatorType op, string config = null, string group = "default")
            : this(xtype, label, width, new string[] { name }, op, config, group)
        {
        }
        public SearchColumnViewAttribute(string xtype, string label, string name, OperatorType op, string config = null, string group = "default")
            : this(xtype, label, 260, new string[] { name }, op, config, group)
        {
        }

        public SearchColumnViewAttribute(string label, string[] dataIndexList, string group = "default")
            : this("text", label, 260, dataIndexList, OperatorType.Like, null, group)
        {
        }
        public SearchColumnViewAttribute(string label, int width, string[] dataIndexList, string group = "default")
           : this("text", label, width, dataIndexList, OperatorType.Like, null, group)
        {
        }

        public SearchColumnViewAttribute(string xtype, string label, int width, string[] dataIndexList, OperatorType op = OperatorType.Like, string config = null, string group = "default")
        {
            XType = xtype;
            Label = label;
            Width = width;
            DataIndex = dataIndexList;
            Op = op;
            try
            {
                // An empty or null config replaces the initializer's empty object with null. After
                // any of these constructors Config is null unless a config string is given. Only a
                // parse exception leaves the empty object in place.
                Config = string.IsNullOrEmpty(config) ? null : JsonHelper.FormatJsonString(config, JsonSerializerDefaults.Web);
            }
            catch (Exception)
            {

            }
            Group = group;
        }
        #endregion

    }
}

using Torlador.Melbetro.Attributes;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// Values are distinct powers of two so several flags can be OR-ed into one value; 1, 16, 512,
    /// 1024, 2048 and 131072 are unused, and 0 means no flag set.
    /// </summary>
    [BitEnum("字段特性标识,用于控制页面展示和数据库表创建")]
    public enum PropertyFlag
    {
        [Text("无")]
        None = 0,
        [Text("视图字段")]
		ViewField = 2,
        [Text("可写")]
		CanWrite = 4,
        [Text("涉密字符")]
		Secret=8,
        [Text("明细状态可见")]
		VisbileOnDetail=32,
        [Text("列表状态可见")]
		VisbileOnList=64,
        [Text("数据库默认值")]
        DbDefault=128,
        // the flag the Workflow plug-in's (027) models set on properties held for the program only (a Type, the conditions)
        [Text("仅数据")]
        DataOnly=256,
        // the System.Web layer's (001) models: where a property shows (pages, forms, filters), what reads and writes it
        [Text("筛选列表")]
        IN_FILTER_LIST = 4096,
        [Text("默认分页列")]
        DefaultColumnsPage = 8192,
        [Text("数据库读取")]
        DbRead = 16384,
        [Text("表单读取")]
        FormRead = 32768,
        [Text("非参数")]
        NotParameter = 65536,
        [Text("表字段")]
        TableField = 262144,
        [Text("公共")]
        Public = 524288,
        // the older DB job scheduler's (015, built in 001) models: a property computed from others and shown (no column)
        [Text("计算")]
        Calculated = 1048576,
        [Text("显示")]
        Display = 2097152
    }

    // BitEnumAttribute stands in 013 (Attributes/BitEnumAttribute.cs); its second copy here is left out.

    /// <summary>
    /// 属性附加特性
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Property)]
    public class PropertyFlagAttribute : PropertyBaseAttribute
    {
        private PropertyFlag _flag;
        public PropertyFlag Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        /// <summary>
        /// The flag is fixed at construction; combine values, e.g. CanWrite | VisbileOnList gives
        /// 68.
        /// </summary>
        public PropertyFlagAttribute(PropertyFlag flag) 
        {
            _flag= flag;
        }
    }
}

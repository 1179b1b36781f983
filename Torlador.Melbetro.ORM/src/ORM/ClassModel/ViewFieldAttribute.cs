using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// Property that reads its value from another table through a view join instead of being a
    /// stored column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ViewFieldAttribute : TableFieldAttribute, IViewField
    {
        /// <summary>
        /// 是否是视图字段
        /// </summary>
        public override bool IsViewField { get { return true; } }

        /// <summary>
        /// Defaults to View; the overloads without a dataType leave it that way.
        /// </summary>
        public override BaseDataType DataType { get; protected set; } = BaseDataType.String;

        /// <summary>
        /// 视图字段模式
        /// </summary>
        public FieldMode FieldMode { get; private set; }
        /// <summary>
        /// 视图字段所在主表的字段
        /// </summary>
        public string FromField { get; set; }
        /// <summary>
        /// 如果是扩展字段，外表的类型
        /// </summary>
        public Type FromModel { get; set; }
        /// <summary>
        /// 如果是扩展字段，外键指向
        /// </summary>
        public string FromFkField { get; set; }

        /// <summary>
        /// 采用哪个从表字段进行匹配 on =
        /// </summary>
        public string OnField { get; set; }
        /// <summary>
        /// operator
        /// </summary>
        public OperatorType OperatorType { get; set; }

        /// <summary>
        /// 构造方法一：
        /// </summary>
        /// <param name="dataType">仅用于视图字段</param>
        /// <param name="aliasName">视图字段</param>
        /// <param name="caption">视图字段标签</param>
        /// <param name="columnIndex">列序号</param>
        /// <param name="fromField">匹配主表字段</param>
        /// <param name="onField">匹配从表字段</param>
        public ViewFieldAttribute(BaseDataType dataType, string aliasName, string caption, int columnIndex, string fromField, string onField, OperatorType operatorType = OperatorType.Equal)
            : base(aliasName, caption, columnIndex)
        {
            this.DataType = dataType;

            this.FieldMode = FieldMode.Merge;
            this.FromField = fromField;
            this.OnField = onField;
            this.OperatorType = operatorType;
        }
        /// <summary>
        /// 构造方法二：
        /// </summary>
        /// <param name="dataType">仅用于视图字段</param>
        /// <param name="aliasName">视图字段</param>
        /// <param name="caption">视图字段标签</param>
        /// <param name="columnIndex">列序号</param>
        /// <param name="fromField">匹配主表字段</param>
        /// <param name="fromModel">如果是扩展字段，外表的类型</param>
        /// <param name="fromFKField">如果是扩展字段，外键指向</param>
        /// <param name="onField">匹配从表字段</param>
        /// <param name="operatorType">operator</param>
        public ViewFieldAttribute(BaseDataType dataType, string aliasName, string caption, int columnIndex, string fromField, Type fromModel, string fromFKField, string onField = "key", OperatorType operatorType = OperatorType.Equal)
            : base(aliasName, caption, columnIndex)
        {
            this.DataType = dataType;

            this.FieldMode = FieldMode.Extend;
            this.FromField = fromField;
            this.FromModel = fromModel;
            this.FromFkField = fromFKField;
            this.OnField = onField;
            this.OperatorType = operatorType;
        }

        /// <summary>
        /// 构造方法一：
        /// </summary>
        /// <param name="aliasName">视图字段</param>
        /// <param name="caption">视图字段标签</param>
        /// <param name="columnIndex">列序号</param>
        /// <param name="fromField">匹配主表字段</param>
        /// <param name="onField">匹配从表字段</param>
        /// <param name="operatorType">operator</param>
        public ViewFieldAttribute(string aliasName, string caption, int columnIndex, string fromField, string onField, OperatorType operatorType = OperatorType.Equal)
            : base(aliasName, caption, columnIndex)
        {

            this.FieldMode = FieldMode.Merge;
            this.FromField = fromField;
            this.OnField = onField;
            this.OperatorType = operatorType;
        }
        /// <summary>
        /// 构造方法二：
        /// </summary>
        /// <param name="aliasName">视图字段</param>
        /// <param name="caption">视图字段标签</param>
        /// <param name="columnIndex">列序号</param>
        /// <param name="fromField">匹配主表字段</param>
        /// <param name="fromModel">如果是扩展字段，外表的类型</param>
        /// <param name="fromFKField">如果是扩展字段，外键指向</param>
        /// <param name="onField">匹配从表字段</param>
        /// <param name="operatorType">operator</param>
        public ViewFieldAttribute(string aliasName, string caption, int columnIndex, string fromField, Type fromModel, string fromFKField, string onField = "key", OperatorType operatorType = OperatorType.Equal)
            : base(aliasName, caption, columnIndex)
        {

            this.FieldMode = FieldMode.Extend;
            this.FromField = fromField;
            this.FromModel = fromModel;
            this.FromFkField = fromFKField;
            this.OnField = onField;
            this.OperatorType = operatorType;
        }

        /// <summary>
        /// The form the Admin plug-in's (011) view uses: [ViewField(Path = on field (with its ForeignerKey), Field = the
        /// foreign model's field, Name = alias)], a Merge field as the constructors above make it
        /// </summary>
        public ViewFieldAttribute()
            : base("", "", 0)
        {
            this.FieldMode = FieldMode.Merge;
        }
        public string Path { get => OnField; set => OnField = value; }
        public string Field { get => FromField; set => FromField = value; }
        public string Name { get => InnerColumnName; set => InnerColumnName = value; }
        public string Localize { get; set; }

    }


}

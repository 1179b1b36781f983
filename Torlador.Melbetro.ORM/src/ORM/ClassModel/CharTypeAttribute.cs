/*
 * Property-level column attribute for character data, built on TableFieldAttribute: it fixes the
 * base data type to Char, adds a string format setting and always reports itself as not a view
 * field. The two static helpers describe the eight-parameter constructor and build argument arrays
 * that match it, so that reflection can find this constructor by its parameter types and recreate
 * the attribute from an existing ITableField. The type list and the value list must stay in the
 * same order as the constructor's parameters.
 */
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 字符类型：表格列属性，服务于实体对象属性的物理列描述，此属性描述将被OrmProvider用于生成数据表，物理列的创建。
    /// 它的职责是为实体对象物理存储定义描述信息，通过它可以了解并约束对象在数据的物理存储描述。
    /// 目前此属性是用于指定运行的SQL语句的类型。
    /// 修饰属性，描述字符属性
    /// 字符类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CharTypeAttribute : TableFieldAttribute, ICharType
    {
        /// <summary>
        /// 此属性只适合字符型数据
        /// </summary>
        [Text("基础类型")]
        public override BaseDataType DataType
        {
            // Starts as Char for every instance; the protected setter means only a subclass can
            // change it.
            get; protected set;
        } = BaseDataType.Char;


        /// <summary>
        /// 字符串格式化
        /// </summary>
        [Text("格式化字符")]
        public StringFormatType Format
        {
            get { return _format; }
            set { _format = value; }
        }
        private StringFormatType _format;


        /// <summary>
        /// 视图不关心此特性
        /// </summary>
        public override bool IsViewField
        {
            // Returns false for every instance, whatever the constructor arguments were.
            get { return false; }
        }


        /// <summary>
        /// 字符的描述
        /// </summary>
        /// <param name="columnName">列表中的列名。在表格列的属性名大小写不同的物理数据库中需要兼容处理 </param>
        /// <param name="caption">列标题文字，方便前端应用人员理解物理列的逻辑意义。</param>
        /// <param name="columnIndex">此列的逻辑位置</param>
        /// <param name="defaultValue">默认初始值</param>
        /// <param name="format">指定类型</param>
        /// <param name="length">字符长度</param>
        /// <param name="notNull">是否非空</param>
        /// <param name="unique">是否有唯一限制</param>
        public CharTypeAttribute(string columnName, string caption, int columnIndex = 0, string defaultValue = "", StringFormatType format = StringFormatType.None, int length = 1, bool notNull = false, bool unique = false) : base(columnName, caption, length, defaultValue, columnIndex, notNull, unique)
        {
            // Only the format is kept here; the other arguments go to the base constructor in its
            // own order (columnName, caption, length, defaultValue, columnIndex, notNull, unique),
            // which differs from this constructor's parameter order.
            _format = format;
        }


        /// <summary>
        /// 这个方法将被 反射创建实例的时候调用以获得构造，当前类的构造函数的模型
        /// </summary>
        /// <returns>返回类型参数数组</returns>
        public static Type[] GetConstructorArgumentsType()
        {
            // The order is string columnName, string caption, int columnIndex, string
            // defaultValue, StringFormatType format, int length, bool notNull, bool unique; if
            // this list and the constructor drift apart, a lookup by these types no longer finds
            // the constructor.
            return new Type[]{
                typeof(string),
                typeof(string),
                typeof(int),
                typeof(string),
                typeof(StringFormatType),
                typeof(int),
                typeof(bool),
                typeof(bool)
            };
        }


        /// <summary>
        /// 字符属定义的构造参数赋值
        /// </summary>
        /// <param name="field">字符属定义的构造参数赋值</param>
        /// <param name="format">字符属性的格式化类型</param>
        /// <returns>返回参数值数组</returns>
        public static object[] GetConstructorArgumentsValue(ITableField field, StringFormatType format = StringFormatType.None)
        {
            // Values follow the same order as GetConstructorArgumentsType. The format comes from
            // the argument, not from the field, so it is None unless the caller supplies one. The
            // cast of DefaultValue to string throws InvalidCastException when the field holds a
            // non-null value that is not a string.
            return new object[]
            {
                field.ColumnName,
                field.Caption,
                field.ColumnIndex,
                (string)field.DefaultValue,
                 format,
                field.Length,
                field.NotNull,
                field.Unique,
            };
        }
    }
}

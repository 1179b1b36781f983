using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class TableFieldAttribute : PropertyBaseAttribute, ITableField, IDataType, IComparable<TableFieldAttribute>
    {


        #region ModelField

        /// <summary>
        /// Empty until SetOwner copies the table's Name into it.
        /// </summary>
        [Text("表名称", LangCode.zh_CN)]
        public string TableName
        {
            get;
            private set;
        } = "";

        /// <summary>
        /// Private setter, but it can also be read and written through the Name property further
        /// down.
        /// </summary>
        [Text("注释", LangCode.zh_CN)]
        public string Caption
        {
            get;
            private set;
        } = "";

        #endregion

        #region Model相关
        /// <summary>
        /// 输出的字段长度,对于字符串以为位数为准
        /// </summary>
        public int Length
        {
            get;
            set;
        } = 10;
        /// <summary>
        /// Defaults to 3, and only subclasses can change it.
        /// </summary>
        [Text("毫秒精度", LangCode.zh_CN)]
        [Browsable(true)]
        public int PrecisionMS
        {
            get;
            protected set;
        } = 3;
        /// <summary>
        /// The initializer of true is always overwritten: both constructors assign NotNull, and
        /// they pass false unless told otherwise.
        /// </summary>
        [Text("字段不允许为空", LangCode.zh_CN)]
        public bool NotNull
        {
            get;
            set;
        } = true;

        /// <summary>
        /// The name the Developer plug-in's (014) models give Length
        /// </summary>
        public int Size { get => Length; set => Length = value; }

        /// <summary>
        /// The names the Admin plug-in's (011) models give Length and the negation of NotNull
        /// </summary>
        public int Width { get => Length; set => Length = value; }
        /// <summary>
        /// The inverse of NotNull in both directions: setting IsNullable to true stores NotNull as
        /// false.
        /// </summary>
        public bool IsNullable { get => !NotNull; set => NotNull = !value; }

        public abstract bool IsViewField { get; }
        #endregion

        #region 数据库结构部分属性

        public abstract BaseDataType DataType { get; protected set; }

        public bool IsRedundance { get; protected set; }

        /// <summary>
        /// IsEncrypted and IsSecret can only be set from inside this assembly.
        /// </summary>
        public bool IsEncrypted { get; internal set; }

        public bool IsSecret { get; internal set; }

        /// <summary>
        /// 列是否存在
        /// </summary>
        public ColumnExistState ColumnExist
        {
            get;
            set;
        }

        /// <summary>
        /// Set by SetOwner to the property's name; null before that call.
        /// </summary>
        public string ColumnAlias
        {
            get;
            private set;
        }
        [Text("字段名称", LangCode.zh_CN)]
        public string ColumnName
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the name given in the attribute until SetOwner replaces it with the cleaned name.
        /// When the given name is empty, the property name is used instead.
        /// </summary>
        public string InnerColumnName { get; protected set; }

        public string HashCode { get; private set; }
        public string ShortCode { get; private set; }

        /// <summary>
        /// Built from ColumnIndex and one character of the alias; see SetOwner.
        /// </summary>
        public string IndexCode { get; private set; }

        /// <summary>
        /// Five random characters from GetRandomString, drawn again on every SetOwner call.
        /// ColumnName never uses it; fields in DynamicCode tables take HashCode instead.
        /// </summary>
        public string DynamicCode { get; private set; }
        [Text("排序号", LangCode.zh_CN)]
        public int ColumnIndex
        {
            get;
            private set;
        }

        [Text("备注", LangCode.zh_CN)]
        public string Remark
        {
            get;
            set;
        } = "";
        /// <summary>
        /// 缩放
        /// </summary>
        public int Scale
        {
            get;
            protected set;
        }

        [Text("字段值唯一", LangCode.zh_CN)]
        public bool Unique
        {
            get;
            set;
        }

        [Text("默认值", LangCode.zh_CN)]
        public object DefaultValue
        {
            get;
            set;
        }
        /// <summary>
        /// For subclasses: length 200, a null default value, and not-null and unique both false.
        /// Subclasses then overwrite the length.
        /// </summary>
        protected TableFieldAttribute(string columnName, string caption, int columnIndex)
            : this(columnName, caption, 200, null, columnIndex, false, false)
        {

        }

        /// <summary>
        /// Stores columnName only as InnerColumnName; ColumnName stays null until SetOwner runs.
        /// Both constructors overwrite Length's initializer of 10.
        /// </summary>
        public TableFieldAttribute(string columnName, string caption, int length, object defaultValue, int columnIndex = 0, bool notNull = false, bool unique = false)
        {
            this.InnerColumnName = columnName;
            this.Caption = caption;
            this.Length = length;
            this.ColumnIndex = columnIndex;
            this.NotNull = notNull;
            this.Unique = unique;
            this.DefaultValue = defaultValue;
        }

        #endregion

        /// <summary>
        /// The names the System.Web layer's (001) models set: the caption and the column's order
        /// </summary>
        public string Name { get => Caption; set => Caption = value; }

        /// <summary>
        /// An alias for ColumnIndex, so it changes the sort position used by CompareTo.
        /// </summary>
        public int Ordinal { get => ColumnIndex; set => ColumnIndex = value; }

        /// <summary>
        /// Reports to the hook when Owner is missing and then returns this same instance cast to T.
        /// The cast throws InvalidCastException if this instance is not a T.
        /// </summary>
        public T GetDataTypeAttribute<T>() where T:TableFieldAttribute { 

            if(this.Owner == null)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.CALL_METHOD_FIRST, "SetOwner()").Submit();
            }
            return (T)(object)this;
        }
        #region 比较
        /// <summary>
        /// Orders fields by ColumnIndex in ascending order: index 2 compared with 5 gives -3, so
        /// index 2 sorts first.
        /// </summary>
        public int CompareTo(TableFieldAttribute other) {
            return this.ColumnIndex - other.ColumnIndex;
        }
        #endregion

        #region GetPropertyAttr

        /// <summary>
        /// 获取Property上指定的Attribute
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetAttribute<T>() where T : PropertyBaseAttribute
        {
            var p = this.Owner;
            if (p == null)
            {
                throw new Exception($"Property Owner is null.");
            }
            // Takes the first T declared on the owner property. Before returning it, the method
            // binds that attribute to the same property; it returns null when there is none. A
            // missing owner throws.
            var atts = p.GetCustomAttributes(typeof(T), true);
            if (atts.Length > 0)
            {
                (atts[0] as T).SetOwner(p);
                return (atts[0] as T);
            }
            return default(T);
        }

        public T GetOwnerCustomerAttribute<T>() where T : Attribute
        {
            var p = this.Owner;
            if (p == null)
            {
                // Unlike GetAttribute, a missing owner returns null instead of throwing.
                return default(T);
            }
            // GetCustomAttribute<T> throws AmbiguousMatchException if the property carries more
            // than one T.
            return p.GetCustomAttribute<T>();
        }
        #endregion


        /// <summary>
        /// Reads the property through Owner, so SetOwner must have run before this call.
        /// </summary>
        public object GetValue(object obj, object[] index)
        {
            object val = null;
            var p = this.Owner;
            switch (this.DataType)
            {
                case BaseDataType.DateTime:
                    val = p.GetValue(obj, null);
                    // DateTime.MinValue on a date column is treated as unset and written as null.
                    if (val is DateTime && (DateTime)val == DateTime.MinValue)
                    {
                        val = null;
                    }
                    break;
                case BaseDataType.Int:
                    // A bool property on an Int column is written as 1 for true and 0 for false.
                    // Any other property type is returned as it is.
                    if (p.PropertyType == typeof(bool))
                    {
                        val = (((bool)p.GetValue(obj, null)) == true) ? 1 : 0;
                    }
                    else
                    {
                        val = p.GetValue(obj, null);
                    }
                    break;
                // Numeric, String and every other type return the raw property value without any
                // conversion.
                case BaseDataType.Numeric:
                    val = p.GetValue(obj, null);                    
                    break;
                case BaseDataType.String:
                    val = p.GetValue(obj, null);
                    break;
                default:
                    val = p.GetValue(obj, null);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Same effect as setting Length or its Size and Width aliases.
        /// </summary>
        public void ResetLength(int value) {
            this.Length = value;
        }
        public void SetOwner(PropertyInfo owner, ITable table) {
            // The alias is the property name, for example Title. It is used both as a fallback
            // column name and as the source of the IndexCode character.
            this.ColumnAlias = owner.Name;
            
            // An empty InnerColumnName falls back to the property name, so a field declared
            // without a column name takes the property's name.
            var colName = string.IsNullOrEmpty(this.InnerColumnName) ? this.ColumnAlias: this.InnerColumnName;
            colName = StringHelper.AsciiFilter(StringHelper.CHConvert(colName, "_"));
            this.InnerColumnName = colName;
            // HashCode uses GetXxHash3 and ShortCode uses GetXxHash32, and both are written with
            // ToBase26. TableAttribute writes its codes in hexadecimal and base 62 instead.
            HashCode = StringHelper.ToBase26(this.InnerColumnName.GetXxHash3());
            ShortCode = StringHelper.ToBase26(this.InnerColumnName.GetXxHash32());
            // ColumnIndex in base 26, followed by one character of the alias chosen by index
            // modulo the alias length. For example, index 3 on alias "Title" takes Title[3], which
            // is 'l', and appends it to ToBase26(3).
            IndexCode = StringHelper.ToBase26(this.ColumnIndex) + ColumnAlias[Math.Abs(this.ColumnIndex) % ColumnAlias.Length];
            
            DynamicCode = StringHelper.GetRandomString(5);
            // Unlike TableAttribute, fields give IndexCode its own form. A DynamicCode table still
            // makes its columns use HashCode.
            switch (table.ObfuscateType)
            {
                case NameObfuscateType.HashCode:
                case NameObfuscateType.DynamicCode:
                    this.ColumnName = HashCode; break;
                case NameObfuscateType.ShortCode:
                    this.ColumnName = ShortCode; break;
                case NameObfuscateType.IndexCode:
                    this.ColumnName = IndexCode; break;
                case NameObfuscateType.None:
                default:
                    this.ColumnName = InnerColumnName; break;
            }
            // Takes the table's physical Name, which may itself be a hashed or short code.
            this.TableName = table.Name;
            // Runs last, so Owner is set only after all the names have been derived. Until then,
            // GetAttribute throws and GetDataTypeAttribute reports to the hook.
            base.SetOwner(owner);
        }

        public override string ToString() {
            // Returns the physical column name, which is null before SetOwner.
            return this.ColumnName;
        }
    }
}

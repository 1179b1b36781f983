using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Torlador.Melbetro.ORM.ClassModel
{
    using Exception = System.Exception;
    [AttributeUsage(AttributeTargets.Class)]
    [Serializable]
    public class TableAttribute : Attribute, ITable
    {
        /// <summary>
        /// Backing field for ObjectType. The main constructor writes it directly, and subclasses
        /// can also change it through the protected setter.
        /// </summary>
        DbObjectType _objectType;

        #region ITableMapping 成员

        /// <summary>
        /// 判断表是否存在
        /// </summary>
        public bool TableExists { get; set; } = false;

        [Text("名称", LangCode.zh_CN)]
        public string Name { get; private set; }
        /// <summary>
        /// The name after StringHelper.CHConvert with "_" and then AsciiFilter. Both codes are
        /// hashed from this value, not from the raw argument.
        /// </summary>
        public string InnerName { get; private set; }
        /// <summary>
        /// XxHash32 of InnerName formatted as uppercase hexadecimal.
        /// </summary>
        public string HashCode { get; private set; }
        /// <summary>
        /// The same XxHash32 value written with StringHelper.ToBase62, so HashCode and ShortCode
        /// are two spellings of one hash.
        /// </summary>
        public string ShortCode { get; private set; }


        /// <summary>
        /// Chooses which of InnerName, HashCode or ShortCode becomes Name. It is also passed to
        /// every field's SetOwner to choose how column names are formed.
        /// </summary>
        public NameObfuscateType ObfuscateType { get; private set; }
        private string _caption = "";

        [Text("标题", LangCode.zh_CN)]
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        /// <summary>
        /// True only when ObjectType is View. It is derived on each read, not stored.
        /// </summary>
        public bool IsView
        {
            get
            {
                return this.ObjectType == DbObjectType.View;
            }
        }

        public DbObjectType ObjectType
        {
            get { return _objectType; }
            protected set { _objectType = value; }
        }

        /// <summary>
        /// These "id" and "key" defaults matter only for the protected constructor. The public
        /// constructors always assign both columns.
        /// </summary>
        private string _idColumn = "id";
        /// <summary>
        /// 主键Id字段
        /// </summary>

        [Text("Id主键字段", LangCode.zh_CN)]
        [ReadOnly(true)]
        public string IdColumn
        {
            get { return _idColumn; }
            set { _idColumn = value; }
        }

        private string _keyColumn = "key";
        /// <summary>
        /// 主键Key字段
        /// </summary>
        [Text("Key主键字段", LangCode.zh_CN)]
        [ReadOnly(true)]
        public string KeyColumn
        {
            get { return _keyColumn; }
            set { _keyColumn = value; }
        }

        /// <summary>
        /// 标题字段
        /// </summary>
        [Text("标题字段", LangCode.zh_CN)]
        [ReadOnly(true)]
        public string TitleColumn
        {
            // Empty for every constructor except the ones that take a titleField.
            get;
            set;
        }

        /// <summary>
        /// 标识前缀
        /// </summary>
        [Text("Token前缀", LangCode.zh_CN)]
        [ReadOnly(true)]
        public string TokenPrefix
        {
            get;
            set;
        }

        /// <summary>
        /// 默认删除类型
        /// </summary>
        [Text("默认删除方式", LangCode.zh_CN)]
        [ReadOnly(true)]
        public DeleteType DefaultDeleteType { get; set; } = DeleteType.Shift;
        #endregion
        
        /// <summary>
        /// For derived classes. Name, InnerName and both codes stay null, and ObjectType is left at
        /// its enum's zero value.
        /// </summary>
        protected TableAttribute() { 
        }

        public TableAttribute(string capiton, string name, 
            NameObfuscateType obfuscateType = NameObfuscateType.None,
            DeleteType deleteType = DeleteType.Shift)
            : this(capiton, name, "id", "key", obfuscateType, "", "", DbObjectType.Table, deleteType)
        {
        }


        /// <summary>
        /// Same as the simplest form, but with a custom id column.
        /// </summary>
        public TableAttribute(string capiton, string name, 
            string idField, 
            NameObfuscateType obfuscateType = NameObfuscateType.None,
            DeleteType deleteType = DeleteType.Shift)
            : this(capiton, name, idField, "key", obfuscateType, "", "",DbObjectType.Table, deleteType)
        {

        }

        public TableAttribute(string capiton, string name, 
            string idField, 
            string keyField, 
            NameObfuscateType obfuscateType = NameObfuscateType.None,
            DeleteType deleteType = DeleteType.Shift)
            : this(capiton, name, idField, keyField, obfuscateType, "", "", DbObjectType.Table, deleteType)
        {
        }

        // the forms the Admin plug-in's (011) models use: id (and key) field and the delete type
        public TableAttribute(string capiton, string name, string idField, DeleteType deleteType)
            : this(capiton, name, idField, "key", NameObfuscateType.None, deleteType) { }

        public TableAttribute(string capiton, string name, string idField, string keyField, DeleteType deleteType)
            : this(capiton, name, idField, keyField, NameObfuscateType.None, deleteType) { }

        /// <summary>
        /// Lets the object type be set, for example View, while the remaining settings keep their
        /// defaults.
        /// </summary>
        public TableAttribute(string capiton, string name, 
            string idField, 
            string keyField, 
            DbObjectType objectType,
            NameObfuscateType obfuscateType = NameObfuscateType.None,
            DeleteType deleteType = DeleteType.Shift)
            : this(capiton, name, idField, keyField, obfuscateType,"","", objectType, deleteType)
        {

        }
        /// <summary>
        /// The form the System.Web layer's (001) models use: the title field after the key field
        /// </summary>
        public TableAttribute(string capiton, string name, string idField, string keyField, string titleField, DbObjectType objectType)
            : this(capiton, name, idField, keyField, NameObfuscateType.None, titleField, "", objectType) { }

        /// <summary>
        /// Every other public constructor ends here. The title column and token prefix come only
        /// from this constructor's arguments.
        /// </summary>
        public TableAttribute(string capiton, string name, string idField, string keyField, 
             NameObfuscateType obfuscateType, string titleField, string tokenPrefix,
             DbObjectType objectType = DbObjectType.Table,
             DeleteType deleteType = DeleteType.Shift)
        {
            // DynamicCode is refused before any member is set, so a table using it cannot be
            // declared with this attribute.
            if (obfuscateType == NameObfuscateType.DynamicCode)
            {
                throw new Exception("DynamicCode不支持数据库创建");
            }
            _caption = capiton;
            // Every derived code is computed from this cleaned name. A null name would make the
            // following hash calls fail.
            InnerName = StringHelper.AsciiFilter(StringHelper.CHConvert(name, "_"));
            
            // The hash is computed twice, once for each output form, but both calls use the same
            // 32-bit value of InnerName.
            HashCode = InnerName.GetXxHash32().ToString("X");
            ShortCode = StringHelper.ToBase62(InnerName.GetXxHash32());

            this.IdColumn = idField;
            this.KeyColumn = keyField;
            this.ObfuscateType = obfuscateType;
            this.TitleColumn = titleField;
            this.TokenPrefix = tokenPrefix;
            this._objectType = objectType;
            this.DefaultDeleteType = deleteType;
            // Picks the physical name: HashCode for the HashCode setting, ShortCode for both
            // ShortCode and IndexCode, and InnerName otherwise. Unlike fields, a table has no
            // separate index form.
            switch (this.ObfuscateType)
            {
                case NameObfuscateType.HashCode:
                case NameObfuscateType.DynamicCode:
                    this.Name = HashCode; break;
                case NameObfuscateType.ShortCode:
                case NameObfuscateType.IndexCode:
                    this.Name = ShortCode; break;
                case NameObfuscateType.None:
                default:
                    this.Name = InnerName; break;
            }
        }


        public static Type[] GetArgumentsType()
        {

            return new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(NameObfuscateType), typeof(string), typeof(string), typeof(DbObjectType), typeof(DeleteType) };
        }

        public static object[] GetArgumentsValue(ITable table) {
            // Values come from the ITable in the same order as GetArgumentsType, so the two arrays
            // pair up position by position. The name passed is table.Name, which is the already
            // chosen physical name.
            return new object[] { table.Caption, table.Name, table.IdColumn, table.KeyColumn, table.ObfuscateType, table.TitleColumn, table.TokenPrefix, table.ObjectType, table.DefaultDeleteType };

        }


        /// <summary>
        /// Overwrites IdColumn and KeyColumn together after construction, without checking either
        /// value.
        /// </summary>
        public void SetPrimaryColumns(string idColumn, string keyColumn)
        {
            IdColumn = idColumn;
            KeyColumn = keyColumn;
        }

    }
}

/*
 * Holds the reflected metadata of one model type TModel and runs its database work: reads, saves,
 * deletes, validation and cache upkeep. The constructor scans TModel once, collecting its public
 * properties, its custom attributes, the Id/Key/Title properties named by its table attribute, AOP
 * service registrations, cache settings and property rules. The table schema is built lazily on
 * the first GetTableSchema call, which creates a field for each included property (synthesizing
 * one for unannotated properties) and fills five lookup maps keyed by lowercase property name and
 * by four field codes. Save and delete methods resolve that schema, run AOP checking actions from
 * IModelAopFactoryService, write inside IDBSession transactions, then run AOP completion actions
 * and refresh or evict IObjectCacheService entries. Lookups by field code find entries only after
 * the schema has been built.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 类型信息
    /// </summary>
    /// <typeparam name="TModel">业务模型具体类型</typeparam>
    [Serializable]
    public partial class MyType<TModel> : IMyType<TModel>
         where TModel : IOperation, new()
    {

        /// <summary>
        /// 是否输出调试信息
        /// </summary>
        public bool IsDebug { get; private set; }

        /// <summary>
        /// Custom attributes of the owner type, captured once in Initial. It stays an empty array
        /// when TModel is an interface, because Initial returns before this point, so
        /// GetOwnerCustomerAttributes then yields nothing.
        /// </summary>
        private System.Attribute[] _customerAttrs = new System.Attribute[0];
        /// <summary>
        /// Backing field for Owner. Initial sets it for a non-interface TModel; otherwise it stays
        /// null until SetOwner supplies a type.
        /// </summary>
        private Type _owner;
        /// <summary>
        /// 当前MyType对象对应的Type
        /// </summary>
        [XmlIgnore]
        public Type Owner
        {
            get
            {
                // When Owner is null, it is resolved from Text. Text is the owner's full name, so
                // with no owner set this finds none and Owner stays null.
                if (_owner == null)
                {
                    // The second argument false makes GetType return null instead of throwing when
                    // the name is unknown; the third makes the name match case-insensitively.
                    _owner = Type.GetType(Text, false, true);
                }
                return _owner;
            }
            private set
            {
                // Only SetOwner calls this setter, and only while Owner is still null, so the
                // first owner assigned is kept.
                _owner = value;
            }
        }

        /// <summary>
        /// 基类型
        /// </summary>
        public Type BaseType
        {
            get
            {
                // Guards the dereference below: with no owner there is no base type to report.
                if (Owner == null) return null;
                return Owner.BaseType;
            }
        }

        /// <summary>
        /// 二次代码
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// ID属性
        /// </summary>
        public PropertyInfo IdProperty { get; set; }
        private PropertyInfo _key;
        /// <summary>
        /// KEY属性
        /// </summary>
        public PropertyInfo KeyProperty
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }
        /// <summary>
        /// 标题属性
        /// </summary>
        public PropertyInfo TitleProperty { get; set; }

        /// <summary>
        /// 是否抽象类型
        /// </summary>
        public bool IsAbstract
        {
            get
            {
                // Reads the backing field rather than Owner, so no name lookup through Text runs
                // here.
                return _owner.IsAbstract;
            }
        }

        /// <summary>
        /// Public properties of the owner in the order GetProperties returns them. Every lookup by
        /// property or column name scans this list and takes the first match, so that order decides
        /// ties.
        /// </summary>
        private List<PropertyInfo> _pList = new List<PropertyInfo>();
        /// <summary>
        /// Value rules taken from PropertyRuleAttribute on the properties, each already tied to its
        /// property; ValidateObject walks this list in order.
        /// </summary>
        private List<IPropertyValueRule> _pvRulesList = new List<IPropertyValueRule>();
        /// <summary>
        /// 类型判别标志
        /// </summary>
        public string Token
        {
            // Token and Key below return the same string, both derived from Owner, so both need a
            // resolved owner.
            get { return Owner.TypeGuid().ToString(); }
        }

        /// <summary>
        /// 类型易读的字符串表示
        /// </summary>
        public string Text
        {
            // Empty when no owner is set; the Owner getter feeds this string back into
            // Type.GetType, so it can resolve only once _owner already exists.
            get { return _owner?.FullName ?? ""; }
        }

        /// <summary>
        /// 类型EasyCode
        /// </summary>
        public string Key
        {
            get { return Owner.TypeGuid().ToString(); }
        }

        /// <summary>
        /// 初始化实例。
        /// </summary>
        public MyType() : this(false) { }

        /// <summary>
        /// 初始化实例。
        /// </summary>
        public MyType(bool isDebug)
        {
            // IsDebug is assigned before Initial so it is already in place while the type is
            // scanned.
            IsDebug = isDebug;
            Initial(typeof(TModel));
        }

        /// <summary>
        /// Fills all metadata in a fixed order: properties first (needed by the Id/Key/Title
        /// lookups), then the table's named properties, AOP registration, cache settings and
        /// property rules. It runs once per instance; SetOwner does not repeat it.
        /// </summary>
        private void Initial(Type owner)
        {
            // An interface has no usable properties or table, so everything stays empty: no
            // properties, no table-driven properties, no AOP, no cache, no rules.
            if (owner.IsInterface) return;
            _owner = owner;
            // 获取自定义属性

            _customerAttrs = owner.GetCustomAttributes().ToArray();
            // Code is the GetXxHash32 value of the owner's full name written as uppercase
            // hexadecimal (format "X").
            Code = owner.FullName.GetXxHash32().ToString("X");

            // Copies the property list once; later lookups never reflect again.
            _pList.AddRange(_owner.GetProperties());
            // A model type with no public properties is rejected here, before any table metadata
            // is read.
            if (_pList.Count == 0) throw new System.Exception(string.Format("类型（{0}）未找到任何属性。", Owner.FullName));
            // 自动设置Key,Title属性
            ITable table = GetITable();
            // GetITable returns null only when the owner has no TableAttribute and cannot get a
            // generated one (it is abstract or not a class). In that case the AOP, cache and rule
            // setup below is skipped too, not just the Id/Key/Title mapping.
            if (table == null) return;
            // IdProperty is still null on this fresh instance, so the test reduces to whether the
            // table names an Id column. GetProperty tries the property name first and then the
            // column name; for a BizObjectBase subclass whose table got the default "id", a
            // property named Id matches case-insensitively.
            if (IdProperty == null && !string.IsNullOrEmpty(table.IdColumn))
            {
                // 是否存在指定名称的属性
                IdProperty = GetProperty(table.IdColumn);
                if (IdProperty == null)
                {
                    // A missing property is only reported through LogHook; IdProperty stays null
                    // and GetIdValue then returns 0. Note that the column-name fallback in
                    // GetProperty goes through GetTableField, which can build the table schema
                    // during construction.
                    new LogHook<MetaCodes>(MetaCodes.S2116, Owner.FullName, table.IdColumn, "Id").Error();
                }
            }
            if (KeyProperty == null && !string.IsNullOrEmpty(table.KeyColumn))
            {
                // 是否存在指定名称的属性
                KeyProperty = GetProperty(table.KeyColumn);
                if (KeyProperty == null)
                {
                    // Same handling as the Id column: KeyProperty stays null, so GetKeyValue
                    // returns an empty string.
                    new LogHook<MetaCodes>(MetaCodes.S2116, Owner.FullName, table.KeyColumn, "Key").Error();
                }
            }
            if (TitleProperty == null && !string.IsNullOrEmpty(table.TitleColumn))
            {
                // 是否存在指定名称的属性
                TitleProperty = GetProperty(table.TitleColumn);
                if (TitleProperty == null)
                {
                    // TitleProperty stays null on a miss, so GetTitleValue returns an empty
                    // string.
                    new LogHook<MetaCodes>(MetaCodes.S2116, Owner.FullName, table.TitleColumn, "Title").Error();
                }
            }

            #region 初始化Aop服务
            // 初始化Aop服务
            IModelAopService aop = null;
            // Only attributes declared directly on the owner are read (inherit is false). Each one
            // builds its service through the parameterless constructor of AopServiceType, and the
            // service is registered only when its ModelType is exactly this owner; a mismatch is
            // logged and the service is dropped.
            foreach (UsingModelAopAttribute attr in owner.GetCustomAttributes<UsingModelAopAttribute>(false))
            {
                aop = (IModelAopService)Activator.CreateInstance(attr.AopServiceType);
                if (aop.ModelType == Owner)
                {
                    MyType.AddModeAOPServices(aop);
                }
                else
                {
                    new LogHook<MetaCodes>(MetaCodes.S1601, Owner.FullName, aop.ModelType.FullName).Error();
                }

            }
            #endregion

            #region 初始化缓存

            // Without this attribute, UsingCache stays false, CacheDuration 0 and CacheKeyMember
            // empty, which turns off the cache reads, writes and evictions elsewhere in this
            // class.
            UsingObjectCacheAttribute objCA = owner.GetCustomAttribute<UsingObjectCacheAttribute>();
            if (objCA != null)
            {
                UsingCache = true;
                CacheKeyMember = objCA.CacheKeyMember;
                CacheDuration = objCA.DurationMinutes;
            }
            #endregion

            // 初始化PV判断集
            PropertyRuleAttribute[] pvRules = _pList.Select(p =>
            {
                // SetOwner ties the rule to its property so ValidateObject can read the value
                // through r.Owner; properties without a rule give null and are filtered out below.
                PropertyRuleAttribute r = p.GetCustomAttribute<PropertyRuleAttribute>();
                if (r != null) r.SetOwner(p);
                return r;
            }).Where(p => p != null).ToArray();
            _pvRulesList.AddRange(pvRules);
        }

        /// <summary>
        /// 是否启用缓存
        /// </summary>
        public bool UsingCache { get; private set; }
        /// <summary>
        /// 缓存有效时间（单位：分钟）
        /// </summary>
        public int CacheDuration { get; private set; }
        /// <summary>
        /// 缓存键成员
        /// </summary>
        public string CacheKeyMember { get; private set; } = "";

        /// <summary>
        /// 设置类型所有者
        /// </summary>
        /// <param name="owner">类型所有者</param>
        public void SetOwner(Type owner)
        {
            // The first owner wins; later calls are ignored. Initial is not rerun, so properties,
            // table and rules of a type given here are not loaded.
            if (Owner == null) Owner = owner;
        }

        #region 判断属性是否是容许的视图
        /// <summary>
        /// 判断属性视图标志
        /// </summary>
        /// <param name="p">属性</param>
        /// <param name="flag">视图标志</param>
        /// <param name="filter">排除还是包含</param>
        /// <returns></returns>
        public bool CheckPropertyViewFlag(PropertyInfo p, ViewFlag flag, PropertyFlagFilter filter = PropertyFlagFilter.Include)
        {
            // A property without PropertyViewAttribute is treated as visible in every view
            // (ViewFlag.All).
            PropertyViewAttribute attr = GetPropertyAttribute<PropertyViewAttribute>(p);
            if (attr == null) attr = new PropertyViewAttribute(ViewFlag.All);
            // A property marked None fails both filter modes.
            if (attr.Flag == ViewFlag.None) return false;
            if (filter == PropertyFlagFilter.Exclude) // 排除型
            {
                // ViewFlag is used as bit flags. Exclude passes when the property's flags share no
                // bit with flag; for example, property bits 0b0011 against flag 0b0100 give 0, so
                // the property passes.
                return (attr.Flag & flag) == 0;
            }
            if (filter == PropertyFlagFilter.Include) // 包含型
            {
                // Include passes when at least one bit is shared; with the same 0b0011 and 0b0100
                // it fails. Any other filter value falls through to false.
                return (attr.Flag & flag) != 0;
            }
            return false;
        }

        /// <summary>
        /// 获取符合条件的属性集。
        /// </summary>
        /// <param name="flag">视图标志</param>
        /// <param name="filter">排除还是包含</param>
        /// <returns>属性集</returns>
        public PropertyInfo[] GetProperties(ViewFlag flag, PropertyFlagFilter filter = PropertyFlagFilter.Include)
        {
            // Applies the same rule as CheckPropertyViewFlag to every property and keeps _pList
            // order in the result.
            return _pList.FindAll(p =>
            {
                PropertyViewAttribute attr = GetPropertyAttribute<PropertyViewAttribute>(p);
                if (attr == null) attr = new PropertyViewAttribute(ViewFlag.All);
                if (attr.Flag == ViewFlag.None) return false;
                if (filter == PropertyFlagFilter.Exclude) // 排除型
                {
                    return (attr.Flag & flag) == 0;
                }
                if (filter == PropertyFlagFilter.Include) // 包含型
                {
                    return (attr.Flag & flag) != 0;
                }
                return false;
            }).ToArray();
        }
        #endregion
        /// <summary>
        /// 获取所有属性。
        /// </summary>
        /// <returns>属性数组</returns>
        public PropertyInfo[] GetAllProperties()
        {
            // Returns a new array, so callers cannot change the internal list.
            return _pList.ToArray();
        }

        /// <summary>
        /// 根据字段对象能否找到对应的模型属性
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public PropertyInfo GetProperty(ITableField field)
        {
            if (field == null) throw new System.Exception("Argument field is null.");
            PropertyInfo p = null;
            // A TableFieldAttribute already carries the property it was attached to, which avoids
            // a name scan; any other ITableField, or one with no owner set, falls back to matching
            // by column name.
            if (field is TableFieldAttribute) p = (field as TableFieldAttribute).Owner;
            if (p == null) p = GetPropertyByColumnName(field.ColumnName);
            return p;
        }

        /// <summary>
        /// 根据属性名测试对应属性是否存在
        /// </summary>
        /// <param name="name">属性名称，可以是属性名也可以是列名</param>
        /// <param name="ignoreCase">是否忽略大小写</param>
        /// <returns>存在则返回 true</returns>
        public PropertyInfo GetProperty(string name, bool ignoreCase = true)
        {
            // Null or empty names throw instead of returning null. A property name match takes
            // precedence over a column name match.
            if (string.IsNullOrEmpty(name)) throw new System.Exception("Argument name is null.");
            PropertyInfo p = GetPropertyByPropertyName(name);
            if (p == null) p = GetPropertyByColumnName(name);
            return p;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="ignoreCase">是否忽略大小写</param>
        /// <returns>属性信息</returns>
        public PropertyInfo GetPropertyByPropertyName(string propertyName, bool ignoreCase = true)
        {
            List<PropertyInfo> p = _pList.FindAll(p =>
            {
                // Case-insensitive matching lowercases both sides, so names differing only by case
                // resolve to whichever comes first in _pList.
                return ignoreCase ? p.Name.ToLower() == propertyName.ToLower() : p.Name == propertyName;
            });
            if (p.Count <= 0) return null;
            return p[0];
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="ignoreCase">是否忽略大小写</param>
        /// <returns>属性信息</returns>
        public PropertyInfo GetPropertyByColumnName(string columnName, bool ignoreCase = true)
        {
            List<PropertyInfo> p = _pList.FindAll(p =>
            {
                // GetTableField looks the property up by name and, on a miss, builds the table
                // schema, so the first column-name lookup can trigger the whole schema build.
                // Properties with no field are skipped.
                ITableField? field = GetTableField(p);
                return field == null ? false : (ignoreCase ? field.ColumnName.ToLower() == columnName.ToLower() : field.ColumnName == columnName);
            });
            if (p.Count <= 0) return null;
            return p[0];
        }

        #region  获取类型属性和类型对应属性的注解标签
        /// <summary>
        /// 获取当前MyType的自定属性注解字段
        /// </summary>
        /// <typeparam name="T1">注解类型</typeparam>
        /// <returns>注解</returns>
        private T1 GetTypeAttribute<T1>()
            where T1 : Attribute
        {
            if (_owner == null)
            {
                return null;
            }
            // Only attributes declared on the owner itself are searched (inherit false), and the
            // first one found is used.
            object[] attributes = _owner.GetCustomAttributes(typeof(T1), false);
            if (attributes.Length > 0)
            {
                return (T1)attributes[0];
            }
            return null;
        }
        /// <summary>
        /// 获取当前MyType的属性注解。
        /// </summary>
        /// <typeparam name="T1">注解类型</typeparam>
        /// <param name="propertyName">属性名</param>
        /// <returns>注解</returns>
        private T1 GetPropertyAttribute<T1>(string propertyName) where T1 : PropertyBaseAttribute
        {
            // Accepts a property name or a column name, through GetProperty, and throws when
            // neither matches.
            PropertyInfo p = GetProperty(propertyName);
            if (p == null)
                throw new System.Exception("Property '" + propertyName + "' not exist.");
            return GetTypePropertyAttribute<T1>(p);
        }
        /// <summary>
        /// 获取指定属性的注解
        /// </summary>
        /// <typeparam name="T1">注解类型</typeparam>
        /// <param name="p">属性</param>
        /// <returns>注解</returns>
        private T1 GetPropertyAttribute<T1>(PropertyInfo p) where T1 : PropertyBaseAttribute
        {
            // Goes through the static helper, which also sets the attribute's owner to p before
            // returning it.
            return GetTypePropertyAttribute<T1>(p);
        }
        #endregion

        #region 获取 TableSchema信息
        // 类型导出的物理表结构
        TableSchema _tableSchema = null;

        /// <summary>
        /// 获取对应物理表结构。主要用于实体类能对应物理表字段的情况
        /// </summary>
        /// <param name="onlyOwner">只包含当前类型的列，不包含继承类型的列。</param>
        /// <returns>表结构</returns>
        public TableSchema? GetTableSchema(bool onlyOwner = false)
        {
            // Lock-free fast path. The schema is built only once, so the onlyOwner value of the
            // first successful build decides which columns the cached schema has; later calls
            // ignore the argument.
            if (_tableSchema != null) return _tableSchema;
            ITable? table = GetITable();
            if (table == null) return null;
            // The lock is on the cached ITable object, so concurrent first callers on this
            // instance serialize, and the second check inside stops them from building twice.
            lock (table)
            {
                if (_tableSchema == null)
                {
                    // 容错处理，当指定的实体类没有对应的ITableField标记时按属性信息构造一个。
                    ITableField[] cols = GetTableFields(onlyOwner, true);
                    if (cols.Length == 0)
                        throw new System.Exception("获取TableSchema（类型" + Owner.FullName + "）失败，获取其对应Columns长度为0。");
                    // The partitioner and table-route attributes may be null; the data methods
                    // check DivisionTableRoute before using it.
                    _tableSchema = new TableSchema(table,
                            GetTypeAttribute<TablePartitionerAttribute>(),
                            GetTypeAttribute<DivisionTableRouteAttribute>(),
                            this,
                            cols
                            );
                }
            }
            return _tableSchema;
        }
        /// <summary>
        /// 获取物理字段集合
        /// </summary>
        /// <param name="onlyOwner">只获取当前类型的属性，忽略继承类型的属性</param>
        /// <param name="auto">没找到字段时，是否按反射出的类型、属性名称等信息构造一个</param>
        /// <returns></returns>
        private ITableField[] GetTableFields(bool onlyOwner = false, bool auto = false)
        {
            List<ITableField> columns = new List<ITableField>();
            foreach (PropertyInfo prop in _pList)
            {
                // With onlyOwner, properties declared on base classes are left out, because their
                // DeclaringType differs from Owner.
                if (onlyOwner && prop.DeclaringType != Owner) continue;
                TableFieldAttribute? prop_attri = GetPropertyAttribute<TableFieldAttribute>(prop);
                if (prop_attri == null && auto) // 由系统反射出的列标志
                {
                    // Synthesized columns use the lowercase property name as the first argument
                    // and the property name as the second. For example, a long property Total that
                    // the converter reports as Int becomes IntegerTypeAttribute("total", "Total",
                    // 0, 20); an int property gets the overload without the last argument.
                    BaseDataType et = DataTypeConverter.GetBaseDataType(prop.PropertyType);
                    string cName = prop.Name.ToLower();
                    switch (et)
                    {
                        case BaseDataType.Char: prop_attri = new CharTypeAttribute(cName, prop.Name, 0); break;
                        case BaseDataType.DateTime: prop_attri = new DateTimeTypeAttribute(cName, prop.Name, 0); break;
                        case BaseDataType.Int: if (prop.PropertyType == typeof(long)) { prop_attri = new IntegerTypeAttribute(cName, prop.Name, 0, 20); } else { prop_attri = new IntegerTypeAttribute(cName, prop.Name, 0); }; break;
                        case BaseDataType.Numeric: prop_attri = new NumericTypeAttribute(cName, prop.Name, 0); break;
                        case BaseDataType.String: prop_attri = new StringTypeAttribute(cName, prop.Name, 0); break;
                        case BaseDataType.Text: prop_attri = new TextTypeAttribute(cName, prop.Name); break;
                        default:
                            // Any other base type is mapped as a string column.
                            prop_attri = new StringTypeAttribute(cName, prop.Name, 0);
                            break;
                    }
                }
                if (prop_attri == null)
                {
                    // A property with no field and no auto generation is reported with
                    // OperationType.Throw.
                    new ExceptionHook<MetaCodes>(MetaCodes.PROPERTY_HAS_NO_TABLE_FIELD_ATTRIBUTE, _owner.Name, prop.Name).Submit(OperationType.Throw);
                }

                // 获取加密标记
                prop_attri.IsEncrypted = GetPropertyAttribute<EncryptedFieldAttribute>(prop) != null;
                prop_attri.IsSecret = GetPropertyAttribute<SecretFieldAttribute>(prop) != null;
                // Passes the _table field, which GetTableSchema has already filled through
                // GetITable before calling this method.
                prop_attri.SetOwner(prop, _table);
                if (prop_attri is StructTokenPropertyAttribute)
                {
                    ITable? tableAttr = GetITable();
                    // A token format is set only when the table has a token prefix, a key column
                    // and a title column; otherwise the token field keeps its own default.
                    if (!string.IsNullOrEmpty(tableAttr.TokenPrefix) && !string.IsNullOrEmpty(tableAttr.KeyColumn) && !string.IsNullOrEmpty(tableAttr.TitleColumn))
                    {
                        string k = tableAttr.KeyColumn;
                        string t = tableAttr.TitleColumn;
                        if (tableAttr.TokenPrefix.StartsWith('{'))
                        {
                            // A prefix starting with '{' is used as an expression: braces, '=' and
                            // '%' are stripped and the rest is concatenated unquoted. For prefix
                            // "{=p}", key column "code" and title column "name", the format
                            // becomes p + ':' + code + '|' + name.
                            string pf = tableAttr.TokenPrefix.Replace("{", "").Replace("}", "").Replace("=", "").Replace("%", "");
                            (prop_attri as StructTokenPropertyAttribute).SetFormatString($"{pf} + ':' + {k} + '|' + {t}");
                        }
                        else
                        {
                            (prop_attri as StructTokenPropertyAttribute).SetFormatString($"'{tableAttr.TokenPrefix}:' + {k} + '|' + {t}");
                        }
                    }
                }

                // 缓存字段对象
                lock (columns)
                {
                    // The column is added whether or not the map registrations below find a
                    // duplicate, so the returned array follows _pList order.
                    columns.Add(prop_attri);
                }

                lock (_fieldsMapByPName)
                {
                    // Property names are keyed in lowercase, so Name and NAME collide. The first
                    // field keeps the slot and the duplicate is only warned about.
                    if (_fieldsMapByPName.ContainsKey(prop.Name.ToLower()))
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2008, Owner.FullName, prop.Name).Submit(OperationType.HiddenAndWarn);
                    }
                    else _fieldsMapByPName.TryAdd(prop.Name.ToLower(), prop_attri);
                }

                lock (_fieldsMapByHCode)
                {
                    // Each code map keeps the first field that produced a given code; a later
                    // collision is warned and left unmapped, so lookups by that code return the
                    // earlier field.
                    if (_fieldsMapByHCode.ContainsKey(prop_attri.HashCode))
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2018, Owner.FullName, prop.Name, prop_attri.HashCode).Submit(OperationType.HiddenAndWarn);
                    }
                    else _fieldsMapByHCode.TryAdd(prop_attri.HashCode, prop_attri);
                }

                lock (_fieldsMapBySCode)
                {
                    if (_fieldsMapBySCode.ContainsKey(prop_attri.ShortCode))
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2019, Owner.FullName, prop.Name, prop_attri.ShortCode).Submit(OperationType.HiddenAndWarn);
                    }
                    else _fieldsMapBySCode.TryAdd(prop_attri.ShortCode, prop_attri);
                }

                lock (_fieldsMapByICode)
                {
                    // Same first-wins rule for IndexCode.
                    if (_fieldsMapByICode.ContainsKey(prop_attri.IndexCode))
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2020, Owner.FullName, prop.Name, prop_attri.IndexCode).Submit(OperationType.HiddenAndWarn);
                    }
                    else _fieldsMapByICode.TryAdd(prop_attri.IndexCode, prop_attri);
                }

                lock (_fieldsMapByDCode)
                {
                    // Same first-wins rule for DynamicCode; the warning here does not carry the
                    // code value.
                    if (_fieldsMapByDCode.ContainsKey(prop_attri.DynamicCode))
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S2021, Owner.FullName, prop.Name).Submit(OperationType.HiddenAndWarn);
                    }
                    else _fieldsMapByDCode.TryAdd(prop_attri.DynamicCode, prop_attri);
                }
            }
            return columns.ToArray();
        }
        #endregion
        #region 获取 TableField
        /// <summary>
        /// 根据一个属性字段获取对应列的结构，仅针对单独的字段访问有效
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="filed"></param>
        /// <returns></returns>
        public ITableField? GetTableField<T1>(Expression<Func<TModel, T1>> filed)
        {
            // Returns null for a null expression. A plain member access such as x => x.Name
            // resolves by the member's name.
            if (filed == null) return null;
            ITableField? ret = null;
            if (filed.Body is MemberExpression)
            {
                ret = GetTableField((filed.Body as MemberExpression).Member.Name);
            }
            else
            {
                try
                {
                    // Other bodies are probed through an Operand property. For x => (object)x.Age
                    // the body is a Convert unary expression whose Operand is the member Age. Any
                    // failure of the probe is swallowed and the result stays null.
                    object? p = filed.Body.GetType().GetProperty("Operand").GetValue(filed.Body);
                    if (p is MemberExpression)
                    {
                        ret = GetTableField((p as MemberExpression).Member.Name);

                    }
                }
                catch { }
            }
            return ret;
        }

        /// <summary>
        /// 通过字段属性名称或字段名获取对应的表结构字段属性。
        /// </summary>
        /// <param name="name">字段属性名或字段名</param>
        /// <param name="obfuscateType">名称混淆类型</param>
        /// <returns>对应字段的表结构</returns>
        public ITableField? GetTableField(string name, NameObfuscateType obfuscateType = NameObfuscateType.None)
        {
            ITableField? ret = null;
            switch (obfuscateType)
            {
                case NameObfuscateType.HashCode: // 字段名的thCode
                    // The code maps are keyed by the exact code string and are filled only by the
                    // schema build, so before GetTableSchema has run these four branches return
                    // null.
                    if (_fieldsMapByHCode.ContainsKey(name)) ret = _fieldsMapByHCode[name];
                    break;
                case NameObfuscateType.ShortCode: // 字段名的sdCode
                    if (_fieldsMapBySCode.ContainsKey(name)) ret = _fieldsMapBySCode[name];
                    break;
                case NameObfuscateType.IndexCode: // 字段名的iCode
                    if (_fieldsMapByICode.ContainsKey(name)) ret = _fieldsMapByICode[name];
                    break;
                case NameObfuscateType.DynamicCode: // 字段名的dCode
                    if (_fieldsMapByDCode.ContainsKey(name)) ret = _fieldsMapByDCode[name];
                    break;
                // By name: first the lowercase property-name map, then the schema, which the call
                // below builds if needed (filling the maps), then the column lookup, and finally
                // the property's own attribute.
                case NameObfuscateType.None: // 字段名或属性名
                default:
                    // 检查静态字段集合
                    if (_fieldsMapByPName.ContainsKey(name.ToLower())) ret = _fieldsMapByPName[name.ToLower()];
                    // 映射为数据库字段名
                    if (ret == null)
                    {
                        TableSchema? schema = GetTableSchema(false);
                        if (schema == null)
                        {
                            new ExceptionHook<MetaCodes>(MetaCodes.S2115, _owner.FullName, name).Submit(OperationType.HiddenAndWarn);
                        }
                        else
                        {
                            // Note that the column lookup receives the name in its original case,
                            // while the map lookup above used lowercase.
                            ret = schema.GetColumn(name);
                            // 尝试获取属性，并返回实体或视图的字段信息描述
                            if (ret == null)
                            {
                                PropertyInfo? p = GetProperty(name);
                                if (p == null)
                                {
                                    new ExceptionHook<MetaCodes>(MetaCodes.S2114, _owner.FullName, name).Submit(OperationType.HiddenAndWarn);
                                }
                                else
                                {
                                    // Attributes inherited from overridden properties are accepted
                                    // here (inherit true); the owner is set so the field knows its
                                    // property and table.
                                    ret = p.GetCustomAttribute<TableFieldAttribute>(true);
                                    if (ret == null)
                                    {
                                        new ExceptionHook<MetaCodes>(MetaCodes.S2113, _owner.FullName, name).Submit(OperationType.HiddenAndWarn);
                                    }
                                    else
                                    {
                                        (ret as TableFieldAttribute).SetOwner(p, GetITable());
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return ret;

        }

        /// <summary>
        /// 获取对应的物理表结构
        /// </summary>
        /// <param name="p">属性</param>
        /// <returns>物理表结构</returns>
        public ITableField? GetTableField(PropertyInfo p)
        {
            return GetTableField(p.Name, NameObfuscateType.None);
        }

        /// <summary>
        /// Five views of the same TableFieldAttribute objects: by lowercase property name and by
        /// HashCode, ShortCode, IndexCode and DynamicCode. The locks in GetTableFields make each
        /// check-then-add pair atomic.
        /// </summary>
        private ConcurrentDictionary<string, TableFieldAttribute> _fieldsMapByPName = new ConcurrentDictionary<string, TableFieldAttribute>();
        private ConcurrentDictionary<string, TableFieldAttribute> _fieldsMapByHCode = new ConcurrentDictionary<string, TableFieldAttribute>();
        private ConcurrentDictionary<string, TableFieldAttribute> _fieldsMapBySCode = new ConcurrentDictionary<string, TableFieldAttribute>();
        private ConcurrentDictionary<string, TableFieldAttribute> _fieldsMapByICode = new ConcurrentDictionary<string, TableFieldAttribute>();
        private ConcurrentDictionary<string, TableFieldAttribute> _fieldsMapByDCode = new ConcurrentDictionary<string, TableFieldAttribute>();
        #endregion

        #region 获取 ITable
        /// <summary>
        /// Cached once non-null; while it is null, GetITable recomputes on every call.
        /// </summary>
        private ITable _table = null;
        /// <summary>
        /// 获取类型对应的表信息
        /// </summary>
        /// <returns>表信息</returns>
        public ITable GetITable()
        {
            if (_table != null) return _table;
            _table = GetTypeAttribute<TableAttribute>();
            // A concrete class without TableAttribute gets a generated table named from the type;
            // for example class Shop.Order becomes TableAttribute("Shop.Order", "order").
            if (_table == null && Owner != null && Owner.IsClass && !Owner.IsAbstract) // 如果不抽象则自动构造一个
            {
                _table = new TableAttribute(Owner.FullName, Owner.Name.ToLower());
            }

            // 补齐BizObject中与表关系的赋值 OID/KEY
            if (_table != null && Owner.IsSubclassOf(typeof(BizObjectBase)))
            {
                // BizObjectBase subclasses without explicit columns default to "id" and "key",
                // which Initial then maps to properties.
                if (string.IsNullOrEmpty(_table.IdColumn))
                    _table.IdColumn = "id";
                if (string.IsNullOrEmpty(_table.KeyColumn))
                    _table.KeyColumn = "key";
            }

            // A join view uses the owner's base type as its left model.
            if (_table is JoinViewAttribute) (_table as JoinViewAttribute).SetLeftModel(Owner.BaseType);
            if (_table is LeftJoinViewAttribute)
            {
                // A left-join view copies the Id, Key and Title columns from the base type's
                // table, overwriting any set on this one.
                ITable? leftTable = MyType.GetType(Owner.BaseType).GetITable();
                if (leftTable != null)
                {
                    _table.IdColumn = leftTable.IdColumn;
                    _table.KeyColumn = leftTable.KeyColumn;
                    _table.TitleColumn = leftTable.TitleColumn;
                }
            }
            return _table;
        }

        /// <summary>
        /// 获取表的标题
        /// </summary>
        /// <returns></returns>
        public string? GetTableCaption()
        {
            string? ret = null;
            ITable? table = GetITable();
            if (table != null)
            {
                // Null when the type has no table.
                ret = table.Caption;
            }
            return ret;
        }

        /// <summary>
        /// 获取物理表名
        /// </summary>
        /// <returns></returns>
        public string GetTableName()
        {
            string? ret = null;
            ITable? table = GetITable();
            if (table != null)
            {
                // Null when the type has no table.
                ret = table.Name;
            }
            return ret;
        }
        #endregion

        private bool _has_no_param_cons_checked = false;
        private bool _has_no_param_cons = false;
        /// <summary>
        /// 是否有无参的公开构造函数
        /// </summary>
        /// <returns></returns>
        public bool HasNoParametersConstructor()
        {
            // Memoized: the constructor scan runs once. Concurrent first calls may each compute
            // it, but they store the same result.
            if (_has_no_param_cons_checked) return _has_no_param_cons;
            var cs = Owner.GetConstructors();
            // Only public constructors with no parameters count.
            _has_no_param_cons = cs.Any(c => c.IsPublic && c.GetParameters().Length == 0);
            _has_no_param_cons_checked = true;
            return _has_no_param_cons;
        }

        #region 操作对象API

        /// <summary>
        /// 判断数据是否存在,主要用于判断数据的Owner里的IDataObject数据项。
        /// </summary>
        /// <param name="dbSession">数据会话</param>
        /// <param name="owner">数据持有者</param>
        /// <param name="obj">参加判断的对象</param>
        /// <returns></returns>
        bool IMyType<TModel>.IsExists(IDBSession dbSession, IDataOwner owner, TModel obj)
        {
            // Typed interface entry point that forwards to the IOperation overload.
            return IsExists(dbSession, owner, obj);
        }
        /// <summary>
        /// 判断数据是否存在,主要用于判断数据的Owner里的IDataObject数据项。
        /// </summary>
        /// <param name="dbSession">数据会话</param>
        /// <param name="owner">数据持有者</param>
        /// <param name="obj">参加判断的对象</param>
        /// <returns></returns>
        public bool IsExists(IDBSession dbSession, IDataOwner owner, IOperation obj)
        {
            if (obj == null) return false;
            string key = obj.GetKey();
            // A null or empty key means the object was never stored, so no lookup is made.
            if (key == null || string.IsNullOrEmpty(key)) return false;
            // The cache is bypassed (usingCache false) and no table suffix is passed, so the row
            // is read from the session's default table.
            return GetObject(dbSession, owner, key, false, 0) != null;
        }

        long IMyType<TModel>.GetIdValue(TModel obj)
        {
            return GetIdValue(obj);
        }
        /// <summary>
        /// 获取对象的Id值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public long GetIdValue(IOperation obj)
        {
            // The Id property must hold a long: unboxing an int or a null value throws. Without an
            // Id property the result is 0.
            return IdProperty != null ? (Int64)IdProperty.GetValue(obj, null) : 0;
        }

        string IMyType<TModel>.GetKeyValue(TModel obj)
        {
            return GetKeyValue(obj);
        }
        /// <summary>
        /// 获取对象的Key值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetKeyValue(IOperation obj)
        {
            // An unset Key property or a null value both give an empty string.
            object? v = KeyProperty != null ? KeyProperty.GetValue(obj, null) : null;
            if (v != null) return v.ToString();
            return "";
        }

        /// <summary>
        /// 获取对象的标题值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetTitleValue(IOperation obj)
        {
            // An unset Title property or a null value both give an empty string.
            object? v = TitleProperty != null ? TitleProperty.GetValue(obj, null) : null;
            if (v != null) return v.ToString();
            return "";
        }

        string IMyType<TModel>.GetTitleValue(TModel obj)
        {
            return GetTitleValue(obj);
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="obj">数据对象</param>
        /// <param name="name">属性名或列名</param>
        /// <returns></returns>
        public object GetPropertyValue(IOperation obj, string name)
        {
            // The name may be a property name or a column name; neither matching throws.
            PropertyInfo p = GetProperty(name);
            if (p == null)
                throw new System.Exception("Property '" + name + "' not  exist.");
            return p.GetValue(obj, null);
        }

        object? IMyType<TModel>.GetPropertyValue(TModel obj, string name)
        {
            return GetPropertyValue(obj, name);
        }

        /// <summary>
        /// 获取指定属性上配置的值规则
        /// </summary>
        /// <param name="p">属性信息</param>
        /// <returns>配置的值规则</returns>
        public IPropertyValueRule GetPropertyValueRule(PropertyInfo p)
        {
            // The helper also binds the rule to p before returning it; null when the property has
            // none.
            return GetPropertyAttribute<PropertyRuleAttribute>(p);
        }

        #endregion

        #region 各种保存操作
        /// <summary>
        /// 按符合表达式设置的条件批量更新多个对象
        /// </summary>
        /// <param name="dbSession">数据会话对象</param>
        /// <param name="owner">数据持有者</param>
        /// <param name="collection">要保存的数据</param>
        /// <param name="expression">Lambda表达式</param>
        public void UpdateObjects(IDBSession dbSession, IDataOwner owner, IPropertyValueCollection collection, Expression<Func<TModel, bool>> expression)
        {

            // Checks run in this order: collection, expression, schema, then session; a null
            // expression makes GetWhere return null, which is reported as an argument error.
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            IExpression? where = GetWhere(expression);
            if (where == null) throw new ArgumentNullException(nameof(expression), $"argument {nameof(expression)} is null or empty.");
            TableSchema? schema = GetTableSchema();
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");

            dbSession.BeginTransaction("MyType<" + Owner.FullName + "> UpdateObjects");
            dbSession.Update(owner, schema, collection, where);
            // The update and commit run inside one transaction.
            dbSession.CommitTransaction();

            // 清除全部对象缓存
            if (UsingCache)// 如果允许缓存
            {
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                // The affected rows are not known here, so every cached TModel entry is dropped.
                cache?.Clear<TModel>();
            }
        }

        object IMyType.SaveObject(IDBSession dbSession, IDataOwner owner, IPropertyValueCollection collection, bool usingAop) => SaveObject(dbSession, owner, collection, usingAop);

        /// <summary>
        /// An object is turned into its value collection and saved through the collection path
        /// below.
        /// </summary>
        IOperation IMyType.SaveObject(IDBSession dbSession, IDataOwner owner, IOperation obj, bool usingAop) => SaveObject(dbSession, owner, obj.ToPVCollection(), usingAop);
        /// <summary>
        /// 保存对象
        /// </summary>
        /// <param name="dbSession">数据会话对象</param>
        /// <param name="owner">数据持有者</param>
        /// <param name="collection">保存的值</param>
        /// <param name="usingAop">是否启用Aop</param>
        /// <returns>对象</returns>
        public TModel? SaveObject(IDBSession dbSession, IDataOwner owner, IPropertyValueCollection collection, bool usingAop = true)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            // The collection is converted with Normal state, which normally sends it into the
            // branch below; an object already in Update or New state is returned without any
            // write.
            TModel? o = (TModel)collection.ConvertToObject(ObjectStateType.Normal);
            if (o == null) throw new System.Exception("collection 不能转化为目标类型的对象。");
            if (!o.HasState(ObjectStateType.Update) && !o.HasState(ObjectStateType.New))
            {
                string key = o.GetKey() ?? "";
                if (string.IsNullOrEmpty(key))
                {
                    // Without a key the object is marked New and the key is read again, since
                    // GetKey is re-evaluated after the state change.
                    o.SetState(ObjectStateType.New);
                    key = o.GetKey();
                }
                string tableNameSuffix = "";
                TableSchema? schema = GetTableSchema(false);
                if (schema.DivisionTableRoute != null)
                {
                    object? suffix = schema.DivisionTableRoute.GetTableNameSuffix(o);
                    // When the route gives no suffix the problem is logged and the object is
                    // returned unsaved.
                    if (suffix == null)
                    {
                        GetService<ILogService>().Error(MetaCodes.S1203, schema.DivisionTableRoute.Text);
                        return o;
                    }
                    tableNameSuffix = suffix.ToString().ToLower();
                }
                // Checks for an existing row by key in the routed table, bypassing the cache.
                TModel? oldObj = GetObject(dbSession, owner, key, false, 0, tableNameSuffix);
                if (oldObj != null)
                {
                    // 变更集
                    oldObj.SetChangePVCollection(collection);
                    oldObj.SetState(ObjectStateType.Update);
                    // For an existing row, the loaded object carries the incoming collection as
                    // its change set and is saved as an update; that loaded object is what this
                    // method returns.
                    o = SaveObject(dbSession, owner, oldObj, null, usingAop);
                }
                else
                {
                    o.SetState(ObjectStateType.New);
                    // No existing row: the converted object is inserted.
                    o = SaveObject(dbSession, owner, o, null, usingAop);
                }
            }


            return o;
        }

        /// <summary>
        /// Saves one object. With no expression it takes the common save path (AOP, one
        /// transaction, cache). With an expression, a new object is inserted only where no row
        /// matches it, and an existing object updates the rows that match it.
        /// </summary>
        public TModel SaveObject(IDBSession dbSession, IDataOwner owner, TModel obj, Expression<Func<TModel, bool>> expression, bool usingAop = true)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            IExpression? where = GetWhere(expression);
            if (where == null)
            {
                // With no expression, GetWhere returns null and the object takes the common path
                // with AOP, a transaction and cache refresh.
                _SaveObjects(dbSession, owner, usingAop, obj);
                return obj;
            }
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession));
            TableSchema? schema = GetTableSchema(false);
            // Unlike _SaveObjects, a missing route or a null suffix here falls back to the default
            // table instead of skipping the object.
            string tableNameSuffix = schema.DivisionTableRoute?.GetTableNameSuffix(obj)?.ToString().ToLower() ?? "";
            dbSession.BeginTransaction("MyType<" + Owner.FullName + "> SaveObject");
            try
            {
                // A New object is inserted with all its values under the condition; anything else
                // updates with only its changed values. This path runs no AOP and does not touch
                // the cache.
                if (obj.HasState(ObjectStateType.New))
                    dbSession.Insert(owner, schema, tableNameSuffix, obj.ToPVCollection(), where);
                else
                    dbSession.Update(owner, schema, tableNameSuffix, obj.ToChangedPVCollection(), where);
                dbSession.CommitTransaction();
            }
            catch
            {
                // The transaction is canceled and the original exception rethrown.
                dbSession.CancelTransaction();
                throw;
            }
            return obj;
        }

        /// <summary>
        /// 校验对象
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>通过则返回 true</returns>
        public bool ValidateObject(TModel obj)
        {
            bool ret = true;
            foreach (IPropertyValueRule r in _pvRulesList)
            {
                bool suc = true;
                string msg = "";
                PropertyInfo p = r.Owner;
                // Rules whose property is missing or read-only are skipped.
                if (p == null || !p.CanWrite) continue;
                object v = obj.GetPropertyValue(p.Name);
                if (v == null)
                {
                    // Null string, int and long values are checked as "" and 0, so rules see a
                    // value instead of null; other types stay null.
                    if (p.PropertyType == typeof(string)) v = "";
                    if (p.PropertyType == typeof(int)) v = 0;
                    if (p.PropertyType == typeof(long)) v = 0;
                }
                if (v is string)
                {
                    switch (r.TrimType)
                    {
                        case SpaceTrimType.StartAndEnd: v = v.ToString().Trim(); break;
                        case SpaceTrimType.Start: v = v.ToString().TrimStart(); break;
                        case SpaceTrimType.End: v = v.ToString().TrimEnd(); break;
                        // All removes only space characters, not tabs or newlines. The trimmed
                        // value is used only for checking and is not written back.
                        case SpaceTrimType.All: v = v.ToString().Replace(" ", ""); break;
                        default: break;
                    }
                }
                try
                {
                    IValueRuleCheckResult result = r.Validate(v);
                    suc = result.Success;
                    msg = result.Message;
                    if (!suc)
                    {
                        // A failure does not stop the loop, so every failing rule is reported
                        // once, using the field caption and the table caption.
                        ret = false;
                        new ExceptionHook<MetaCodes>(MetaCodes.S3007, GetTableField(p.Name).Caption, msg, GetTableCaption()).Submit();
                    }
                }
                catch (System.Exception ex)
                {
                    // A rule that throws counts as a failure and is reported with the property
                    // name, the value and the exception text.
                    ret = false;
                    new ExceptionHook<MetaCodes>(MetaCodes.S3006, p.Name, v.ToString(), ex.ToString(), Owner.FullName).Submit();
                }

            }
            return ret;
        }

        IOperation[] IMyType.SaveObjects(IDBSession dbSession, IDataOwner owner, bool usingAop, params IOperation[] objs)
        {
            // A null or empty array is returned as is, without touching the database.
            if (objs == null || objs.Length == 0) return objs;
            _SaveObjects(dbSession, owner, usingAop, objs);
            return objs;
        }
        /// <summary>
        /// 批量保存对象
        /// </summary>
        /// <param name="dbSession">数据会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="usingAop">是否启用Aop</param>
        /// <param name="objs">要保存的对象列表</param>
        /// <returns>保存的对象列表</returns>
        public TModel[] SaveObjects(IDBSession dbSession, IDataOwner owner, bool usingAop, params TModel[] objs)
        {
            if (objs == null || objs.Length == 0) return objs;
            // The typed array is copied to IOperation for the shared path, and the caller's array
            // is returned.
            _SaveObjects(dbSession, owner, usingAop, objs.Select(p => (IOperation)p).ToArray());
            return objs;
        }

        /// <summary>
        /// Saves a batch in four phases: AOP checks pick the objects to write, one transaction
        /// writes them, AOP completion actions run on reloaded rows, and cached copies are
        /// refreshed. Log output from all phases is grouped between BeginCapture and CommitCapture.
        /// </summary>
        void _SaveObjects(IDBSession dbSession, IDataOwner owner, bool usingAop, params IOperation[] objs)
        {
            TableSchema? schema = GetTableSchema(false);
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            ILogService? logSrv = GetService<ILogService>();
            // A missing log service stops the save with a message built from the container's
            // registration text and expiry.
            if (logSrv == null) throw new System.Exception("软件未注册失败：" + ServicesContainer.RegistMessage + "(" + ServicesContainer.ExpireAt + ")");
            logSrv.BeginCapture();
            IModelAopFactoryService? aopFactory = ServicesContainer.GetService<IModelAopFactoryService>();
            // Aop检查
            List<IOperation> checkedObjs = new List<IOperation>();
            // With no AOP factory registered, or with usingAop false, every object goes straight to
            // the save list.
            if (aopFactory == null || !usingAop) checkedObjs.AddRange(objs);
            if (usingAop && aopFactory != null) //需要执行Aop
            {
                // Each action list is fetched once per batch, not once per object.
                var updateAction = aopFactory.GetUpdatingActions(Owner);
                var insertAction = aopFactory.GetInsertingActions(Owner);
                foreach (var obj in objs)
                {
                    // An object in neither state gets here the state the write below gives it, so it
                    // goes through the checks of that state.
                    if (!obj.HasState(ObjectStateType.Update) && !obj.HasState(ObjectStateType.New))
                        obj.SetState(obj.HasState(ObjectStateType.Exist) ? ObjectStateType.Update : ObjectStateType.New);
                    string tableSuffixName = "";
                    if (schema.DivisionTableRoute != null)
                    {
                        object? suffix = schema.DivisionTableRoute.GetTableNameSuffix(obj);
                        if (suffix == null)
                        {
                            GetService<ILogService>().Error(MetaCodes.S1203, schema.DivisionTableRoute.Text);
                            // An object whose route gives no suffix is logged and left out of the
                            // batch.
                            continue;
                        }
                        tableSuffixName = suffix.ToString().ToLower();
                    }
                    if (obj.HasState(ObjectStateType.Update))
                    {
                        bool checkSuc = true;
                        foreach (var ua in updateAction)
                        {
                            checkSuc = ua(owner, obj);
                            // The first failing checking action stops the remaining ones. For
                            // example, with two updating actions where the first returns false,
                            // the second never runs and the object is not saved.
                            if (!checkSuc) break;
                        }
                        // A failed update check also skips the insert checks for this object.
                        if (!checkSuc) continue;
                        checkedObjs.Add(obj);
                    }
                    if (obj.HasState(ObjectStateType.New))
                    {
                        bool checkSuc = true;
                        foreach (var ia in insertAction)
                        {
                            checkSuc = ia(owner, obj);
                            if (!checkSuc) break;
                        }
                        // New objects join the batch only when every inserting action returns
                        // true.
                        if (checkSuc) checkedObjs.Add(obj);
                    }
                }
            }
            try
            {
                dbSession.BeginTransaction("MyType<" + Owner.FullName + "> _SaveObjects"); // 开启事务
                foreach (IOperation obj in checkedObjs)
                {
                    if (obj == null) { logSrv.Warn(MetaCodes.TargetObjectIsNull, "执行DBSession.Save方法"); continue; }
                    // These states only produce a warning; the object still continues to the write
                    // below.
                    if (obj.HasState(ObjectStateType.Delete)) logSrv.Warn(MetaCodes.SaveObjectStatusError, "当前数据(token:" + obj.Key + ")状态为【删除】，不可保存。在执行DBSession.Save方法", Owner.FullName);
                    if (obj.HasState(ObjectStateType.Normal)) logSrv.Warn(MetaCodes.SaveObjectStatusError, "当前数据(token:" + obj.Key + ")状态为【正常】，不可保存。在执行DBSession.Save方法", Owner.FullName);
                    if (obj.HasState(ObjectStateType.WaitingCommit)) logSrv.Warn(MetaCodes.SaveObjectStatusError, "当前数据(token:" + obj.Key + ")状态为【等待提交】，不可保存。在执行DBSession.Save方法", Owner.FullName);

                    // 将Update和New作为可同时存在的状态处理
                    if (!obj.HasState(ObjectStateType.Update) && !obj.HasState(ObjectStateType.New))
                        obj.SetState(obj.HasState(ObjectStateType.Exist) ? ObjectStateType.Update : ObjectStateType.New);

                    string tableNameSuffix = "";
                    if (schema.DivisionTableRoute != null)
                    {
                        object? suffix = schema.DivisionTableRoute.GetTableNameSuffix(obj);
                        if (suffix == null)
                        {
                            GetService<ILogService>().Error(MetaCodes.S1203, schema.DivisionTableRoute.Text);
                            // As in the check phase, an object with no route suffix is logged and
                            // skipped.
                            continue;
                        }
                        tableNameSuffix = suffix.ToString().ToLower();
                    }
                    if (obj.HasState(ObjectStateType.Update))
                    {
                        IPropertyValueCollection changePvs = obj.ToChangedPVCollection();
                        // An update with no changed values sends no statement.
                        if (changePvs.Keys.Count > 0)
                            dbSession.Update(owner, schema, tableNameSuffix, changePvs, obj.GetKey()!);
                    }
                    if (obj.HasState(ObjectStateType.New))
                    {
                        // An object carrying both Update and New states goes through both the
                        // update and the insert.
                        dbSession.Insert(owner, schema, tableNameSuffix, obj.ToPVCollection(), obj.GetKey()!);
                    }
                }
                dbSession.CommitTransaction(); // 这里默认了外观是没任何操作，提交就是提交事务。
            }
            catch (System.Exception ex)
            {
                // Any exception cancels the whole batch; the report uses
                // DbService.ErrorDefaultOperation, which decides what happens next.
                dbSession.CancelTransaction();
                new ExceptionHook<MetaCodes>(MetaCodes.S1202, Owner.FullName, ex.ToString()).Submit(dbSession.DbService.ErrorDefaultOperation);
            }
            // 完成后事处理(无论错误错误与否都执行)
            if (usingAop && aopFactory != null)
            {
                var updateAction = aopFactory.GetUpdatedActions(Owner);
                var insertAction = aopFactory.GetInsertedActions(Owner);
                foreach (var obj in checkedObjs)
                {
                    string tableNameSuffix = "";
                    if (schema.DivisionTableRoute != null)
                    {
                        object? suffix = schema.DivisionTableRoute.GetTableNameSuffix(obj);
                        if (suffix == null)
                        {
                            GetService<ILogService>().Error(MetaCodes.S1203, schema.DivisionTableRoute.Text);
                            continue;
                        }
                        tableNameSuffix = suffix.ToString().ToLower();
                    }
                    // Each object is reloaded by key with the cache off, so completion actions see
                    // the stored row; an object whose row is not found, such as a failed insert,
                    // gets no completion actions.
                    var retObj = GetObject(dbSession, owner, obj.Key, false, 0, tableNameSuffix);
                    if (retObj != null)
                    {
                        if (obj.HasState(ObjectStateType.Update))
                        {
                            foreach (var ua in updateAction) ua(owner, retObj);
                        }
                        if (obj.HasState(ObjectStateType.New))
                        {
                            foreach (var ia in insertAction) ia(owner, retObj);
                        }
                    }
                }
            }
            // 缓存处理
            if (UsingCache)
            {
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                if (cache != null)
                {
                    // Walks the original batch, including objects left out by checks. Only objects
                    // already cached are refreshed, each expiring CacheDuration minutes from now.
                    foreach (var obj in objs)
                    {
                        // 当前对象缓存中如果存在则更新之
                        if (cache.Contains(obj))
                        {
                            cache.PutData(obj, DateTime.Now.AddMinutes(CacheDuration));
                        }
                    }
                }
            }
            logSrv.CommitCapture();
        }
        #endregion

        #region 各种删除操作

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="dbSession">服务会话</param>
        /// <param name="owner">当前用户</param>
        /// <param name="type">删除方式</param>
        /// <param name="obj">要删除的对象</param>
        /// <param name="usingAop">是否启用Aop</param>
        /// <returns>返回影响行数</returns>
        public int DeleteObject(IDBSession dbSession, IDataOwner owner, TModel obj, DeleteType type = DeleteType.Logic, bool usingAop = true)
        {
            // Unlike the other delete overloads, this one defaults to Logic.
            return DeleteObjects(dbSession, owner, new TModel[] { obj }, type, usingAop);
        }

        /// <summary>
        /// 根据主键删除对象
        /// </summary>
        /// <param name="dbSession">服务会话</param>
        /// <param name="owner">当前用户</param>
        /// <param name="type">删除方式</param>
        /// <param name="key">主键</param>
        /// <param name="usingAop">是否启用Aop</param>
        /// <returns>返回影响行数</returns>
        public int DeleteObject(IDBSession dbSession, IDataOwner owner, string key, DeleteType type = DeleteType.Logic, bool usingAop = true)
        {
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            // The object is loaded by key with the cache bypassed; a missing object throws before
            // any AOP check runs.
            TModel? obj = GetObject(dbSession, owner, key, false, 0);
            if (obj == null) throw new System.Exception("对象不存在，根据主键值（" + key + "）未找到要删除的对象。");
            IModelAopFactoryService? aops = ServicesContainer.GetService<IModelAopFactoryService>();
            // Aop检查
            if (usingAop && aops != null) //需要执行Aop
            {
                var ACs = aops.GetDeletingActions(Owner);
                bool checkSuc = true;
                foreach (var ac in ACs)
                {
                    checkSuc = ac(owner, obj);
                    if (!checkSuc) break;
                }
                // A rejected delete returns 0 and skips the cache eviction and the completion
                // actions.
                if (!checkSuc) return 0;
            }

            int ret = 0;
            TableSchema? schema = GetTableSchema(false);
            DeleteType realType = type;
            if (realType == DeleteType.None)
            {
                // None means: use the table's configured default delete type.
                realType = schema.Table.DefaultDeleteType;
            }
            switch (realType)
            {
                case DeleteType.Shift: // 物理删除
                    IDBSession tmp = dbSession;
                    try
                    {
                        tmp.BeginTransaction("MyType<" + Owner.FullName + "> DeleteObject");
                        // A physical delete returns the affected row count; on error the
                        // transaction is canceled, the error reported and the count stays 0.
                        ret = tmp.Delete(owner, schema, key);
                        tmp.CommitTransaction();
                    }
                    catch (System.Exception ex)
                    {
                        tmp.CancelTransaction();
                        new ExceptionHook<MetaCodes>(MetaCodes.S1202, Owner.FullName, ex.ToString()).Submit();
                    }
                    break;
                case DeleteType.Logic:  // 逻辑删除
                    obj.LogicDelete();
                    obj.SetState(ObjectStateType.Update);
                    // A logic delete is saved as an update without AOP, and the result stays 0;
                    // WaitingCommit is added after that save.
                    SaveObjects(dbSession, owner, false, obj);
                    obj.AddState(ObjectStateType.WaitingCommit);
                    break;
                case DeleteType.None:
                    break;
            }
            // 缓存处理
            if (UsingCache)
            {
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                if (cache != null)
                {
                    // 当前对象缓存中如果存在则移除之
                    cache.Remove(obj);
                }
            }
            // 完成后事处理(无论错误错误与否都执行)
            if (usingAop && aops != null)
            {
                var ADs = aops.GetDeletedActions(Owner);
                foreach (var ad in ADs)
                {
                    // Completion actions run after the delete whether or not the physical delete
                    // succeeded.
                    ad(owner, obj);
                }
            }
            return ret;
        }

        /// <summary>
        /// Deletes by the object's Key, so the row is reloaded rather than the passed instance
        /// being used.
        /// </summary>
        public int DeleteObject(IDBSession dbSession, IDataOwner owner, IOperation obj, DeleteType type = DeleteType.None, bool usingAop = true) => DeleteObject(dbSession, owner, obj.Key, type, usingAop);

        int IMyType.DeleteObject(IDBSession dbSession, IDataOwner owner, IOperation obj, DeleteType type, bool usingAop) => DeleteObject(dbSession, owner, obj, type, usingAop);

        int IMyType.DeleteObject(IDBSession dbSession, IDataOwner owner, string key, DeleteType type, bool usingAop) => DeleteObject(dbSession, owner, key, type, usingAop);

        int IMyType.DeleteObjects(IDBSession dbSession, IDataOwner owner, IOperation[] objs, DeleteType type, bool usingAop) => _DeleteObjects(dbSession, owner, objs, type, usingAop);

        /// <summary>
        /// 删除多个对象
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="objs">对象数组</param>
        /// <param name="type">删除类型</param>
        /// <param name="usingAop">是否启动Aop</param>
        /// <returns>受影响的行数</returns>
        public int DeleteObjects(IDBSession dbSession, IDataOwner owner, TModel[] objs, DeleteType type = DeleteType.None, bool usingAop = true)
        {
            if (objs == null || objs.Length == 0) return 0;
            return _DeleteObjects(dbSession, owner, objs.Select(p => (IOperation)p).ToArray(), type, usingAop);
        }

        int _DeleteObjects(IDBSession dbSession, IDataOwner owner, IOperation[] objs, DeleteType type = DeleteType.None, bool usingAop = true)
        {
            if (objs == null || objs.Length == 0) return 0;
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            IModelAopFactoryService? aops = ServicesContainer.GetService<IModelAopFactoryService>();
            // Aop检查
            if (usingAop && aops != null) //需要执行Aop
            {
                var ACs = aops.GetDeletingActions(Owner);
                bool checkSuc = true;
                foreach (var obj in objs)
                {
                    foreach (var ac in ACs)
                    {
                        checkSuc = ac(owner, obj);
                        if (!checkSuc) break;
                    }
                    // One rejected object cancels the whole batch before anything is deleted, and
                    // the result is 0.
                    if (!checkSuc) return 0;
                }

            }
            int ret = 0;
            TableSchema? schema = GetTableSchema(false);
            DeleteType realType = type;
            if (realType == DeleteType.None)
            {
                realType = schema.Table.DefaultDeleteType;
            }
            switch (realType)
            {
                case DeleteType.Shift: // 物理删除
                    {
                        IDBSession tmp = dbSession;
                        tmp.BeginTransaction("MyType<" + Owner.FullName + "> _DeleteObjects");
                        foreach (IOperation o in objs)
                        {
                            try
                            {
                                // Only objects marked Exist are deleted and counted in the result.
                                // Any other object is skipped.
                                if (o.HasState(ObjectStateType.Exist))
                                {
                                    o.SetState(ObjectStateType.Delete);
                                    ret += tmp.Delete(owner, schema, o.GetKey());
                                }

                            }
                            catch (System.Exception ex)
                            {
                                // One object's error is reported and the loop goes on; the
                                // transaction is committed after the loop.
                                new ExceptionHook<MetaCodes>(MetaCodes.S1202, Owner.FullName, ex.ToString()).Submit();
                            }
                            // Every object gets WaitingCommit, including skipped ones.
                            o.AddState(ObjectStateType.WaitingCommit);
                        }

                        tmp.CommitTransaction();
                        break;
                    }
                case DeleteType.Logic: // 逻辑删除
                    {
                        foreach (IOperation o in objs)
                        {
                            o.LogicDelete();
                            o.SetState(ObjectStateType.Update);
                            // Each logically deleted object is saved in its own _SaveObjects call,
                            // so each gets its own transaction; the result stays 0.
                            _SaveObjects(dbSession, owner, false, o);
                        }
                        break;
                    }
                case DeleteType.None: break;//不执行批删动作
            }
            // 缓存处理
            if (UsingCache)
            {
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                if (cache != null)
                {
                    foreach (var obj in objs)
                    {
                        // 当前对象缓存中如果存在则移除之
                        cache.Remove(obj);
                    }
                }
            }
            // 完成后事处理(无论错误错误与否都执行)
            if (usingAop && aops != null)
            {
                var ADs = aops.GetDeletedActions(Owner);
                foreach (var obj in objs)
                {
                    foreach (var ad in ADs)
                    {
                        ad(owner, obj);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 按条件删除
        /// </summary>
        /// <param name="dbSession">数据会话</param>
        /// <param name="owner">数据持有者</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="limit">删除最多笔数</param>
        /// <returns>是否成功</returns>
        public int DeleteObjects(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, int limit = 0)
        {
            IExpression? where = GetWhere(expression);
            if (where == null) throw new ArgumentNullException(nameof(expression), $"argument {nameof(expression)} is null or empty.");
            TableSchema? schema = GetTableSchema();
            if (dbSession == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");

            dbSession.BeginTransaction("MyType<" + Owner.FullName + "> DeleteObjects");
            dbSession.Delete(owner, schema, where, limit);
            // The returned count is the value of CommitTransaction, not of Delete.
            int ret = dbSession.CommitTransaction();

            // 清除全部对象缓存
            if (UsingCache)// 如果允许缓存
            {
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                // The deleted rows are not known here, so every cached TModel entry is dropped.
                cache?.Clear<TModel>();
            }
            return ret;
        }

        #endregion

        #region 各种采集数据操作

        IOperation? IMyType.GetObject(IDBSession dbSession, IDataOwner owner, string key, params string[] tableNameSuffixList) => GetObject(dbSession, owner, key, tableNameSuffixList);
        /// <summary>
        /// 通过对象key获取对象
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="key">对象key</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象</returns>
        public TModel? GetObject(IDBSession dbSession, IDataOwner owner, string key, params string[] tableNameSuffixList)
        {
            // Uses the type's own cache settings from UsingObjectCacheAttribute.
            return GetObject(dbSession, owner, key, UsingCache, CacheDuration, tableNameSuffixList);
        }

        /// <summary>
        /// 从缓存中获取对象
        /// </summary>
        /// <param name="cacheKey">缓存key</param>
        /// <returns>对象</returns>
        public TModel? GetObjectFromCache(string cacheKey)
        {
            IObjectCacheService? serv = GetService<IObjectCacheService>();
            // Returns default when caching is off for this type or no cache service is registered.
            if (UsingCache && serv != null) return serv.GetData<TModel>(cacheKey);
            return default;
        }

        /// <summary>
        /// 通过对象key获取对象
        /// </summary>
        /// <param name="dbSession">服务会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="key">对象key</param>
        /// <param name="usingCache">是否缓存数据</param>
        /// <param name="duration">数据缓存时间</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象</returns>
        TModel? GetObject(IDBSession dbSession, IDataOwner owner, string key, bool usingCache, int duration, params string[] tableNameSuffixList)
        {
            TModel? ret = default;
            // An empty key returns default without a lookup.
            if (string.IsNullOrEmpty(key)) return ret;
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            IObjectCacheService? cache = GetService<IObjectCacheService>();
            // The cache is searched by key alone, whatever table suffixes are passed.
            if (usingCache && cache != null) ret = cache.GetData<TModel>(key);
            if (ret == null)
            {
                IPropertyValueCollection? values = tmp.GetObject(owner, GetTableSchema(), key, false, tableNameSuffixList);
                if (values != null)
                {
                    // Loaded rows become objects in Exist state, which the save path later turns
                    // into updates.
                    ret = (TModel)values.ConvertToObject(ObjectStateType.Exist);
                }
            }
            // 当前对象缓存中如果不存在则更新之
            if (usingCache && cache != null && ret != null)
            {
                // A hit from the cache is stored again too, so every read resets the expiry; with
                // a duration of 10, each read moves it to ten minutes from now.
                cache.PutData(ret, DateTime.Now.AddMinutes(duration));
            }
            return ret;
        }

        IOperation? IMyType.GetObject(IDBSession dbSession, IDataOwner owner, long id, params string[] tableNameSuffixList) => GetObject(dbSession, owner, id, tableNameSuffixList);
        /// <summary>
        /// 根据数据库行id获取对象
        /// </summary>
        /// <param name="dbSession">服务会话</param>
        /// <param name="owner">当前用户</param>
        /// <param name="id">行id</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>模型类型</returns>
        public TModel? GetObject(IDBSession dbSession, IDataOwner owner, long id, params string[] tableNameSuffixList)
        {
            TModel? ret = default;
            // Ids of zero or below return default without a lookup; id lookups never use the
            // cache.
            if (id == 0 || id < 0) return ret;
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            if (ret == null)
            {
                IPropertyValueCollection? values = tmp.GetObject(owner, GetTableSchema(), id, false, tableNameSuffixList);
                if (values != null)
                {
                    ret = (TModel)values.ConvertToObject(ObjectStateType.Exist);
                }
            }
            return ret;
        }

        /// <summary>
        /// 根据符合表达式设置的条件获取一个对象
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象</returns>
        public TModel? GetObject(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, params string[] tableNameSuffixList)
        {
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            IPropertyValueCollection? values = tmp.GetObject(owner, GetTableSchema(), GetWhere(expression), tableNameSuffixList);
            // 当前对象缓存中如果不存在则更新之(只有当缓存字段值不为空时，才进行缓存)
            if (values != null)
            {
                IOperation obj = values.ConvertToObject(ObjectStateType.Exist);
                IObjectCacheService? cache = GetService<IObjectCacheService>();
                // The row is cached only when the type names a cache key member and the row's
                // value for that field is not empty.
                if (cache != null && !string.IsNullOrEmpty(CacheKeyMember))
                {
                    ITableField? tableField = GetTableField(CacheKeyMember);
                    if (tableField != null)
                    {
                        if (!string.IsNullOrEmpty(values.GetValue(tableField)?.ToString()))
                        {
                            cache.PutData(obj, DateTime.Now.AddMinutes(CacheDuration));
                        }
                    }
                }
                return (TModel)obj;
            }
            return default;
        }

        /// <summary>
        /// 根据条件获取对象数组
        /// </summary>
        /// <typeparam name="T1">属性/字段名类型</typeparam>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="orderBy">排序条件</param>
        /// <param name="type">排序方式 asc desc</param>
        /// <param name="limit">获取数据笔数限制</param>
        /// <param name="offset">偏移量</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象数组</returns>
        public TModel[] GetObjects<T1>(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, Expression<Func<TModel, T1>> orderBy, SortType type, int limit, int offset = 0, params string[] tableNameSuffixList)
        {
            if (orderBy == null) throw new ArgumentNullException(nameof(orderBy));
            // The sort column comes from the orderBy member, such as x => x.CreatedAt, resolved to
            // its column name.
            string columnName = GetColumnName(orderBy);
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            // Sorts on one column and passes limit and offset through to the session; the results
            // are not cached.
            IPropertyValueCollection[] values = tmp.GetObjects(owner, GetTableSchema(), GetWhere(expression), new SortCondition[] { new SortCondition(columnName, type) }, limit, offset, false, tableNameSuffixList);
            List<TModel> list = new List<TModel>();
            foreach (IPropertyValueCollection v in values)
            {
                list.Add((TModel)v.ConvertToObject(ObjectStateType.Exist));
            }
            return list.ToArray();
        }

        /// <summary>
        /// 根据条件获取对象数组
        /// </summary>
        /// <typeparam name="T1">属性/字段名类型</typeparam>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="orderBy">排序条件</param>
        /// <param name="type">排序方式 asc desc</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象数组</returns>
        public TModel[] GetObjects<T1>(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, Expression<Func<TModel, T1>> orderBy, SortType type = SortType.DESC, params string[] tableNameSuffixList)
        {
            if (orderBy == null) throw new ArgumentNullException(nameof(orderBy));
            string columnName = GetColumnName(orderBy);
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            // Same as the paged overload but without limit or offset; the default sort is
            // descending.
            IPropertyValueCollection[] values = tmp.GetObjects(owner, GetTableSchema(), GetWhere(expression), new SortCondition[] { new SortCondition(columnName, type) }, false, tableNameSuffixList);
            List<TModel> list = new List<TModel>();
            foreach (IPropertyValueCollection v in values)
            {
                list.Add((TModel)v.ConvertToObject(ObjectStateType.Exist));
            }
            return list.ToArray();
        }




        /// <summary>
        /// 根据条件获取对象数组
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象数组</returns>
        public TModel[] GetObjects(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, params string[] tableNameSuffixList)
        {
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            // No sort condition is given here, so the order is the session's.
            IPropertyValueCollection[] values = tmp.GetObjects(owner, GetTableSchema(), GetWhere(expression), tableNameSuffixList);
            List<TModel> list = new List<TModel>();
            foreach (IPropertyValueCollection v in values)
            {
                list.Add((TModel)v.ConvertToObject(ObjectStateType.Exist));
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取指定对象的数量
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="owner">当前用户</param>
        /// <param name="expression">lambda表达式</param>
        /// <param name="tableNameSuffixList">表名后缀参数</param>
        /// <returns>对象数量</returns>
        public long GetObjectCount(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, params string[] tableNameSuffixList)
        {
            IDBSession tmp = dbSession;
            if (tmp == null) throw new ArgumentNullException(nameof(dbSession), "请查看Rsd.Melbetro.Core.IDBSession服务是否注册。");
            // The count query uses the same where condition as GetObjects.
            return tmp.GetObjectCount(owner, GetTableSchema(), GetWhere(expression), tableNameSuffixList);
        }


        /// <summary>
        /// 获取一个可用的报表服务
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <returns>报表服务</returns>
        public IDBReportService<TModel> GetReportService(IDBSession dbSession)
        {
            // A new report service is created on every call.
            return new ReportService<TModel>(dbSession);
        }

        /// <summary>
        /// 获取一个可用的数据操作器
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="tableNameSuffix">表后缀参数</param>
        /// <param name="key">根主键值</param>
        /// <param name="usingParameter">启用参数化</param>
        /// <returns>操作器</returns>
        public IDBOperator<TModel> GetDBOperator(IDBSession dbSession, string tableNameSuffix, string key = null, bool usingParameter = true)
        {
            // A new operator is created on every call, bound to the given table suffix.
            return new DBOperator<TModel>(dbSession, tableNameSuffix, key, usingParameter);
        }

        /// <summary>
        /// 获取一个可用的数据操作器
        /// </summary>
        /// <param name="dbSession">会话对象</param>
        /// <param name="key">根主键值</param>
        /// <param name="usingParameter">启用参数化</param>
        /// <returns>操作器</returns>
        public IDBOperator<TModel> GetDBOperator(IDBSession dbSession, string? key = null, bool usingParameter = true)
        {
            // Uses the default table, with an empty suffix.
            return new DBOperator<TModel>(dbSession, "", key, usingParameter);
        }
        #endregion
        /// <summary>
        /// Loads every matching object into the cache for the caller's minutes instead of
        /// CacheDuration, and does not check UsingCache.
        /// </summary>
        void IMyType<TModel>.LoadCaches(IDBSession dbSession, IDataOwner owner, Expression<Func<TModel, bool>> expression, int minutes)
        {
            IObjectCacheService? cache = GetService<IObjectCacheService>();
            var objs = this.GetObjects(dbSession, owner, expression);
            foreach (var obj in objs)
            {
                cache.PutData(obj, DateTime.Now.AddMinutes(minutes));
            }
        }

        #region 私有方法
        private string GetColumnName<T1>(Expression<Func<TModel, T1>> expression)
        {
            string name = ""; //注意: 在解析 object和字面值指定字段时会报错
            if (expression.Body is UnaryExpression)
            {
                // A cast such as x => (object)x.Age wraps the member in a unary expression; the
                // member is taken from its Operand.
                name = ((MemberExpression)((UnaryExpression)expression.Body).Operand).Member.Name;
            }
            else if (expression.Body is MemberExpression)
            {
                name = ((MemberExpression)expression.Body).Member.Name;
            }
            else if (expression.Body is ParameterExpression)
            {
                // A bare parameter such as x => x gives the model type's name as the lookup name.
                name = ((ParameterExpression)expression.Body).Type.Name;
            }
            // The member name is mapped to its column through GetTableField.
            return GetTableField(name).ColumnName;
        }

        /// <summary>
        /// 获取where表达式
        /// </summary>
        /// <param name="expression">lambda表达式</param>
        /// <returns>IExpression实例</returns>
        public IExpression? GetWhere(Expression<Func<TModel, bool>> expression)
        {
            if (expression == null) return null;
            ILogService? log = GetService<ILogService>();
            // Log messages produced while parsing are grouped into one capture.
            log.BeginCapture();//将解析产生的日志聚集在这里
            IExpression? ret = MyType.GetWhereConditionExpression(expression);
            log.CommitCapture();
            return ret;
        }
        #endregion


        #region 非IMyType接口定义的方法实现


        /// <summary>
        /// 获取某个类型的某个属性上定义的类型
        /// </summary>
        /// <typeparam name="T1">定义类型</typeparam>
        /// <param name="p">属性</param>
        /// <returns>定义的类型</returns>
        public static T1 GetTypePropertyAttribute<T1>(PropertyInfo p) where T1 : PropertyBaseAttribute
        {
            // A null property throws; any reflection error below is swallowed and default is
            // returned.
            if (p == null) throw new System.Exception("Argument p is null.");
            T1 ret = default;
            try
            {
                T1[] pAttrs = p.GetCustomAttributes<T1>().ToArray();
                if (pAttrs.Length > 0)
                {
                    // The first attribute found is bound to p before it is returned.
                    pAttrs[0].SetOwner(p);
                    ret = pAttrs[0];
                }
            }
            catch { }
            return ret;

        }

        #region 类型所有权

        public TAttribute? GetOwnerCustomerAttribute<TAttribute>(Func<TAttribute, bool>? predicate = null) where TAttribute : Attribute
        {
            // First match or null, taken from the attributes captured at construction.
            return GetOwnerCustomerAttributes<TAttribute>(predicate).FirstOrDefault();
        }

        public TAttribute[] GetOwnerCustomerAttributes<TAttribute>(Func<TAttribute, bool>? predicate = null) where TAttribute : Attribute
        {
            if (predicate == null)
            {
                // OfType also returns attributes of subclasses of TAttribute.
                return _customerAttrs.OfType<TAttribute>().ToArray();
            }
            else
            {
                return _customerAttrs.OfType<TAttribute>().Where(predicate).ToArray();
            }
        }

        #endregion


        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T1">服务类型</typeparam>
        /// <returns>服务实例</returns>
        protected T1? GetService<T1>() where T1 : IService
        {
            // Returns whatever the container holds for T1; callers here check the result for null
            // before using it.
            return ServicesContainer.GetService<T1>();
        }
        #endregion


    }
}

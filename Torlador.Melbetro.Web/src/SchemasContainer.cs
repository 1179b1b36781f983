/*
 * Builds and caches a JSON description of a model type for UI forms and grids: field attributes,
 * form fields, grid columns and the id and key property names. GetSchemaInfo calls Initial, which
 * returns at once if the type's TypeGuid string is already a cache key. Otherwise it reads the
 * type through MyType, sorts its public properties by column index, and fills three parallel lists
 * before storing the model under that key. Enum item lists go into the same cache under "ENUM_"
 * plus the upper-cased full type name, so GetEnumInfo only finds enums that InitialEnum or a
 * schema build has added. All state lives in the static cache resolved from ServicesContainer, and
 * RemoveAll clears schemas and enums together.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ModelProvider;
using System;
using System.Collections.Generic;
using System.Reflection;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro;

namespace Torlador.Melbetro.Web
{
    public class SchemasContainer
    {
        /// <summary>
        /// DataCache
        /// </summary>
        static ISchemaCacheServcie _cache = ServicesContainer.GetService<ISchemaCacheServcie>(new SchemasCacheService());

        /// <summary>
        /// Reports the provider type of whichever schema cache service was resolved.
        /// </summary>
        public static Type CacheProvider
        {
            get
            {
                return _cache.CacheProvider;
            }
        }

        /// <summary>
        /// Private, and every member is static, so the class is used without instances.
        /// </summary>
        private SchemasContainer()
        {
        }

        /// <summary>
        /// 获取Schemas信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static JsonObject GetSchemaInfo(Type type, int width = 80)
        {
            // Initial runs first; a type that MyType.GetType does not resolve leaves the cache
            // unchanged before this lookup.
            Initial(type, width);
            return _cache.Get(type.TypeGuid().ToString());
        }

        private static void Initial(Type type, int width)
        {
            // A model is built at most once per TypeGuid, and later calls do not change the cached
            // label width: a first call with 80 and a second with 120 both return width 80.
            if (_cache.ContainsKey(type.TypeGuid().ToString()))
                return;
            List<JsonObject> tmpFields = new List<JsonObject>();
            List<JsonObject> tmpFormFields = new List<JsonObject>();
            List<JsonObject> tmpGridColumns = new List<JsonObject>();
            // A null schema returns without caching anything, so the next call tries again.
            var schema = MyType.GetType(type, false);
            if (schema == null)
            {
                return;
            }
            var tmpProperties = new List<PropertyInfo>(schema.GetProperties(PropertyFlag.Public));
            //为了是字段显示顺序可控
            tmpProperties.Sort(delegate (PropertyInfo p1, PropertyInfo p2)
            {
                // Properties with a table field sort by ColumnIndex in ascending order, ahead of
                // those without one; indexes 42 and 41 give 1, which puts the 41 property first.
                if (p1 == null || p2 == null) return 0;
                var tmpColumn1 = schema.GetTableField(p1.Name);
                if (tmpColumn1 == null) return 200;
                var tmpColumn2 = schema.GetTableField(p2.Name);
                if (tmpColumn2 == null) return -200;
                return tmpColumn1.ColumnIndex - tmpColumn2.ColumnIndex;
            });
            ITableField tmpColumn = null;
            IPropertyValueRule tmpPVR;
            JsonObject tmpFormField;
            JsonObject tmpOptions;
            JsonObject tmpColumnAttributes;
            JsonObject tmpGridColumn;
            #region 加载单行行序号
            // The grid always starts with a row-number column of width 40 at index 0, so
            // gridColumns holds one more entry than fields and formFields.
            tmpGridColumn = new JsonObject();
            tmpGridColumn.Set("text", "序号");
            tmpGridColumn.Set("xtype", "index");
            tmpGridColumn.Set("width", 40);
            tmpGridColumn.Set("index", 0);
            tmpGridColumns.Add(tmpGridColumn);
            #endregion
            foreach (PropertyInfo p in tmpProperties)
            {
                // Each property adds one entry to each of the three lists before any branch below,
                // so the continue statements in the enum and Boolean cases skip only the
                // type-specific settings.
                tmpFormField = new JsonObject();
                tmpGridColumn = new JsonObject();
                tmpOptions = new JsonObject();
                tmpColumnAttributes = new JsonObject();
                tmpFields.Add(tmpColumnAttributes);
                tmpColumnAttributes.Set("Name", p.Name);
                tmpColumnAttributes.Set("ValueType", p.PropertyType.FullName);
                tmpFormFields.Add(tmpFormField);
                tmpFormField.Set("name", p.Name);
                // The label is a nested object that holds the width passed in and, for mapped
                // columns, the caption as content.
                tmpOptions.Set("width", width);
                tmpFormField.Set("label", tmpOptions);
                tmpFormField.Set("dataIndex", p.Name);
                tmpGridColumns.Add(tmpGridColumn);
                tmpGridColumn.Set("name", p.Name);
                tmpGridColumn.Set("dataIndex", p.Name);
                tmpGridColumn.Set("sortable", false);
                tmpColumn = schema.GetTableField(p.Name);
                tmpPVR = schema.GetPropertyValueRule(p);
                // Validation limits from the property value rule go on the form field only.
                if (tmpPVR != null)
                {
                    tmpFormField.Set("Max", tmpPVR.Max);
                    tmpFormField.Set("Min", tmpPVR.Min);
                    tmpFormField.Set("NotEmpty", tmpPVR.NotEmpty);
                    tmpFormField.Set("RegularExpress", tmpPVR.RegularExpress);
                }
                if (tmpColumn != null)
                {
                    // Caption in the field attributes comes from OldColumnName, while the form and
                    // grid labels use tmpColumn.Caption.
                    tmpColumnAttributes.Set("Caption", tmpColumn.OldColumnName);
                    tmpColumnAttributes.Set("ColumnIndex", tmpColumn.ColumnIndex);
                    tmpColumnAttributes.Set("ColumnExist", tmpColumn.ColumnExist);
                    tmpColumnAttributes.Set("DataType", tmpColumn.DataType.ToString());
                    tmpColumnAttributes.Set("DefaultValue", tmpColumn.DefaultValue);
                    tmpColumnAttributes.Set("Length", tmpColumn.Length);
                    tmpColumnAttributes.Set("NotNull", tmpColumn.NotNull);
                    tmpColumnAttributes.Set("PrecisionMS", tmpColumn.PrecisionMS);
                    tmpColumnAttributes.Set("Scale", tmpColumn.Scale);
                    tmpColumnAttributes.Set("Unique", tmpColumn.Unique);
                    tmpOptions.Set("content", tmpColumn.Caption);
                    tmpFormField.Set("index", tmpColumn.ColumnIndex);
                    tmpFormField.Set("exist", tmpColumn.ColumnExist);

                    tmpGridColumn.Set("text", tmpColumn.Caption);
                    tmpGridColumn.Set("index", tmpColumn.ColumnIndex);
                    tmpGridColumn.Set("exist", tmpColumn.ColumnExist);

                    // For a mapped property the enum check comes first, then Boolean by type code,
                    // and only other types reach the switch on the column's DataType. An enum
                    // property also registers its item list, so GetEnumInfo can find it by
                    // FullName.
                    if (p.PropertyType.IsEnum)
                    {
                        InitialEnum(p.PropertyType);
                        string enumName = p.PropertyType.FullName;
                        tmpFormField.Set("xtype", "combobox-enum");
                        tmpFormField.Set("enum", enumName);

                        tmpGridColumn.Set("xtype", "enum");
                        tmpGridColumn.Set("enum", enumName);
                        tmpGridColumn.Set("width", 150);
                        tmpGridColumn.Set("nobr", true);
                        continue;
                    }
                    else if (Type.GetTypeCode(p.PropertyType) == TypeCode.Boolean)
                    {
                        tmpFormField.Set("xtype", "checkbox");

                        tmpGridColumn.Set("xtype", "checkbox");
                        tmpGridColumn.Set("width", 40);
                        continue;
                    }
                    // Dates get a fixed yyyy-MM-dd format, and Decimal and Double take their
                    // precision from the column Scale; every other data type becomes a text field
                    // limited by the column Length.
                    switch (tmpColumn.DataType)
                    {
                        case BaseDataType.DateTime:
                            tmpFormField.Set("xtype", "date");
                            tmpFormField.Set("formatString", "yyyy-MM-dd");

                            tmpGridColumn.Set("xtype", "date");
                            tmpGridColumn.Set("formatString", "yyyy-MM-dd");
                            tmpGridColumn.Set("width", 100);
                            tmpGridColumn.Set("precision", tmpColumn.PrecisionMS);
                            break;
                        case BaseDataType.Decimal:
                        case BaseDataType.Double:
                            tmpFormField.Set("xtype", "number");
                            tmpFormField.Set("precision", tmpColumn.Scale);

                            tmpGridColumn.Set("xtype", "number");
                            tmpGridColumn.Set("width", 100);
                            tmpGridColumn.Set("precision", tmpColumn.Scale);
                            break;
                        // LargeString differs from the default branch only in the grid xtype,
                        // which is "text" rather than "string".
                        case BaseDataType.LargeString:
                            tmpFormField.Set("xtype", "text");
                            tmpFormField.Set("length", tmpColumn.Length);

                            tmpGridColumn.Set("xtype", "text");
                            tmpGridColumn.Set("width", 150);
                            tmpGridColumn.Set("nobr", true);
                            break;
                        default:
                            tmpFormField.Set("xtype", "text");
                            tmpFormField.Set("length", tmpColumn.Length);

                            tmpGridColumn.Set("xtype", "string");
                            tmpGridColumn.Set("width", 150);
                            tmpGridColumn.Set("nobr", true);
                            break;
                    }
                }
                else
                {
                    // A property without a table field is typed from its type code alone, with no
                    // caption, index or exist flag, and its grid column gets no text.
                    switch (Type.GetTypeCode(p.PropertyType))
                    {
                        case TypeCode.Boolean:
                            tmpFormField.Set("xtype", "checkbox");

                            // The grid xtype is "bool" here but "checkbox" for mapped Boolean
                            // columns.
                            tmpGridColumn.Set("xtype", "bool");
                            tmpGridColumn.Set("width", 40);
                            break;
                        case TypeCode.DateTime:
                            tmpFormField.Set("xtype", "date");
                            tmpFormField.Set("formatString", "yyyy-MM-dd");

                            tmpGridColumn.Set("xtype", "date");
                            tmpGridColumn.Set("formatString", "yyyy-MM-dd");
                            tmpGridColumn.Set("width", 100);
                            break;
                        case TypeCode.Decimal:
                        case TypeCode.Double:
                            tmpFormField.Set("xtype", "number");
                            // In this branch the form precision is the string "0.00" while the
                            // grid precision is the number 0.
                            tmpFormField.Set("precision", "0.00");

                            tmpGridColumn.Set("xtype", "number");
                            tmpGridColumn.Set("width", 100);
                            tmpGridColumn.Set("precision", 0);
                            break;
                        case TypeCode.Int16:
                        case TypeCode.Int32:
                        case TypeCode.Int64:
                        case TypeCode.UInt16:
                        case TypeCode.UInt32:
                        case TypeCode.UInt64:
                        case TypeCode.Single:
                        case TypeCode.Byte:
                            // An enum reports its underlying integer type code, so unmapped enum
                            // properties land here and get a text field tagged with the enum name.
                            // InitialEnum is not called for them, so GetEnumInfo finds their items
                            // only if they were registered elsewhere.
                            if (p.PropertyType.IsEnum)
                            {
                                tmpFormField.Set("xtype", "text");
                                tmpFormField.Set("enum", p.PropertyType.FullName);

                                tmpGridColumn.Set("xtype", "string");
                                tmpGridColumn.Set("enum", p.PropertyType.FullName);
                            }
                            else
                            {
                                tmpFormField.Set("xtype", "number");

                                tmpGridColumn.Set("xtype", "number");
                            }
                            tmpGridColumn.Set("width", 100);
                            break;
                        default:
                            // Any other type code, such as String, gets a text form field, and its
                            // grid column gets no xtype.
                            tmpFormField.Set("xtype", "text");

                            tmpGridColumn.Set("width", 150);
                            tmpGridColumn.Set("nobr", true);
                            break;
                    }
                }
            }
            // The model is built and cached only after every property is processed; id and key
            // become empty strings when the schema has no such property.
            JsonObject tmpModel = new JsonObject();
            tmpModel.Set("modelType", type.FullName);
            tmpModel.Set("fields", tmpFields);
            tmpModel.Set("id", schema.IdProperty == null ? "" : schema.IdProperty.Name);
            tmpModel.Set("key", schema.KeyProperty == null ? "" : schema.KeyProperty.Name);
            tmpModel.Set("formFields", tmpFormFields);
            tmpModel.Set("gridColumns", tmpGridColumns);
            _cache.Add(type.TypeGuid().ToString(), tmpModel);
        }

        /// <summary>
        /// 获取枚举内容
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static JsonObject GetEnumInfo(string typeName)
        {
            // Lookup only: the name is upper-cased to match the keys InitialEnum builds from
            // FullName, so "A.B.Color" and "a.b.color" find the same entry. An enum that was never
            // initialized returns null.
            string tmpKey = "ENUM_" + typeName.ToUpper();
            if (_cache.ContainsKey(tmpKey))
            {
                return _cache.Get(tmpKey);
            }
            return null;
        }

        /// <summary>
        /// 初始化枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void InitialEnum<T>() where T : struct
        {
            InitialEnum(typeof(T));
        }

        /// <summary>
        /// 初始化枚举信息
        /// </summary>
        /// <param name="type"></param>
        public static void InitialEnum(Type type)
        {
            // Non-enum types are ignored, and an enum already in the cache is not rebuilt.
            if (!type.IsEnum)
            {
                return;
            }
            string tmpKey = "ENUM_" + type.FullName.ToUpper();
            if (!_cache.ContainsKey(tmpKey))
            {
                JsonObject[] tmpItemList = GetEnumItemJsonList(type, StringFormatType.None);
                JsonObject tmpOptions = new JsonObject(type.FullName, StringFormatType.None);
                tmpOptions.Add("name", type.FullName);
                tmpOptions.Add("items", tmpItemList);
                _cache.Add(tmpKey, tmpOptions);
            }
        }

        /// <summary>
        /// 获取枚举类型列表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static JsonObject[] GetEnumItemJsonList(Type type, StringFormatType formatType = StringFormatType.None)
        {
            List<JsonObject> tmpList = new List<JsonObject>();
            // the core's enum container loads an enum on a thread of its own: one it does not hold yet is read here
            EnumTypeItem[] tmpItems = MyType.GetEnumItems(type) ?? new EnumType(type, LangCode.zh_CN).Items;
            foreach (EnumTypeItem item in tmpItems)
            {
                // Each item becomes an object keyed by its Code, with code, value and text
                // entries, in the order the items are returned.
                JsonObject tmpItemOptions = new JsonObject(item.Code, formatType);
                tmpItemOptions.Add("code", item.Code);
                tmpItemOptions.Add("value", item.Value);
                tmpItemOptions.Add("text", item.Text);
                tmpList.Add(tmpItemOptions);
            }
            return tmpList.ToArray();
        }

        /// <summary>
        /// 移除全部Schemas
        /// </summary>
        public static void RemoveAll()
        {
            // Clears the single shared cache. Schemas are rebuilt on the next GetSchemaInfo call;
            // enum lists come back only when InitialEnum runs again or a schema that uses the enum
            // is rebuilt.
            _cache.Clear();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Cache
{
    /// <summary>
    /// 用于保存模式结构的缓存
    /// </summary>
    public class ModelSchemaCacheService : BaseCacheService<CacheObject>, IModelSchemaCacheServcie
    {
        /// <summary>
        /// model缓存服务(缓存服务提供者)
        /// </summary>
        public static ICacheProvider<ICacheObject> DefaultProvider { get; private set; } = new MemoryCacheProvider<CacheObject>();

        /// <summary>
        /// The lifetime is reported as Singleton, so one instance holds the cached schemas that
        /// every later GetSchema call on it reuses.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// The null-conditional operator makes this null when the base Provider is null, instead of
        /// throwing.
        /// </summary>
        public System.Type ProviderType => this.Provider?.GetType();

        /// <summary>
        /// The channel name, "FOR_SCHEMA" unless another is given, is handed unchanged to the base
        /// cache service.
        /// </summary>
        public ModelSchemaCacheService(string channelName= "FOR_SCHEMA") : base(channelName)
        {
        }

        

        /// <summary>
        /// 获取一个schema
        /// </summary>
        /// <param name="modelType"></param>
        /// <returns></returns>
        public JsonObject GetSchema(System.Type modelType)
        {
            // The cache key is the model type's GUID in string form, so each model type maps to
            // exactly one cached schema entry.
            var schenma = modelType.GUID.ToString();
            // Build the schema on first request only; Initial checks the key again itself, so a
            // second call for an already cached type does nothing.
            if (!base.Contains(schenma)) {
                // Initial stores its result under the same GUID string used as the lookup key
                // here, so the read below finds what it built.
                Initial(modelType);
            }
            // Initial returns early without storing anything when MyType.GetType finds no metadata
            // for the type, so in that case this read finds no entry.
            return GetData<JsonObject>(schenma);

        }

        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="obfuscate"></param>
        /// <returns></returns>
        public JsonObject GetSchemaInfo(System.Type modelType,NameObfuscateType obfuscate)
        {
            // Same GUID-based key as GetSchema, so both methods share one cached entry per model
            // type.
            var schenma = modelType.GUID.ToString();
            // The cache-miss path is the same as in GetSchema, so whichever of the two methods
            // runs first builds the shared entry.
            if (!base.Contains(schenma)) {
                Initial(modelType);
            }
            // Every view below is a new JsonObject built from the cached entry's pairs. Calling
            // Remove on a view therefore leaves the cached entry's four codes in place for the
            // next call in another mode.
            var _schama = base.GetData<JsonObject>(modelType.GUID.ToString());

            // "keys" always holds two entries, id first and key second; Initial stores an empty
            // string for either one the model does not declare.
            JsonObject _schema = new JsonObject() {
                { "name",_schama.Get("modelCode")},
                { "keys",new string[]{ _schama.Get<string>("id"),_schama.Get<string>("key") } }
            };
            // One template engine instance is used by every case to rewrite field references in
            // format strings and function bodies through a name mapping.
            var tplEngineService = base.GetService<ITextTemplateEngineService>();
            // Each case replaces the real property name with one of the codes stored per field,
            // and removes all four code entries from every copy so the client only sees the chosen
            // name.
            switch (obfuscate) {
                //0 不使用混淆名
                case NameObfuscateType.None:
                    //用于渲染字段模板(解析字段名)的字段对照集合
                    JsonObject name_mapping = new JsonObject(_schama.Get<JsonObject[]>("fields").Select(p => new KeyValuePair<string, object>(p["Name"].ToString(), p["Name"])).ToArray());
                    // In this mode the mapping sends each property name to itself, so rendering
                    // resolves template references to the plain property names. For example, a
                    // field Amount maps to Amount.
                    _schema.Add("formFields", _schama.Get<JsonObject[]>("formFields").Select(p => {
                        // Copying the pairs lets this view lose its code keys while the cached
                        // form field keeps them.
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        // Only a formatString that is present and not null is rendered. Fields
                        // without a format pass through untouched.
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());

                    // Grid columns go through the same copy, strip and render steps as form
                    // fields. The leading row-number column that Initial adds carries none of the
                    // four code keys and no formatString.
                    _schema.Add("gridColumns", _schama.Get<JsonObject[]>("gridColumns").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());
                    var _search = _schama.Get<JsonObject[]>("searchColumns");
                    var _sort = _schama.Get<JsonObject[]>("sortColumns");
                    if (_search != null) {
                        _search.Select(p => {
                            new JsonObject(p.ToArray())["dataIndex"] = tplEngineService.RenderTextTemplate(p["dataIndex"].ToString(), name_mapping, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("dataIndex") && p["dataIndex"] != null);
                    }
                    if (_sort != null) {
                        _sort.Select(p => {
                            new JsonObject(p.ToArray())["name"] = tplEngineService.RenderTextTemplate(p["name"].ToString(), name_mapping, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("name") && p["name"] != null);
                    }
                    _schema.Add("searchColumns", _search);
                    _schema.Add("sortColumns", _sort);
                    // Each function keeps its name, and its body is rendered so that field
                    // references in the script use the names of the chosen mode.
                    var Functions = _schama.Get<JsonObject[]>("functions").Select(p => {
                        // The function view is built from scratch with only name and body, so no
                        // other key on the cached function entry reaches the client.
                        JsonObject view = new JsonObject();
                        view.Add("name", p["name"].ToString());
                        view.Add("body", tplEngineService.RenderTextTemplate(p["body"].ToString(), name_mapping, TemplateFormat.Double));
                        return view;
                    }).ToArray();
                    _schema.Add("functions", Functions);
                    break;
                // In hash-code mode the visible names and the template mapping both use the table
                // field's HashCode, so references inside templates match the renamed columns.
                case NameObfuscateType.HashCode:
                    //用于渲染字段模板(解析字段名)的字段对照集合
                    JsonObject name_mapping_hc = new JsonObject();
                    // ToArray forces the lazy Select to run, so every field is added to the
                    // mapping before it is used below.
                    _schama.Get<JsonObject[]>("fields").Select(p => name_mapping_hc.Add(p["Name"].ToString(), p["HashCode"])).ToArray();
                    // Form fields keep their label, xtype and other settings. Only the name and
                    // the code keys change.
                    _schema.Add("formFields", _schama.Get<JsonObject[]>("formFields").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        // The real name is swapped for the field's hash code; the hash code entry
                        // is then removed so it is not sent twice.
                        view.Remove("name");
                        view["name"] = view["hashcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        // The formatString is rendered with the hash-code mapping. A reference to
                        // a property name therefore becomes the same hash code the client now uses
                        // as that field's name.
                        if (view.ContainsKey("formatString") && view["formatString"]!=null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_hc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());

                    // Grid columns are renamed in the same way as form fields, with name replaced
                    // by hashcode and the four code keys then removed.
                    _schema.Add("gridColumns", _schama.Get<JsonObject[]>("gridColumns").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        view["name"] = view["hashcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_hc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());
                    var _search_hc = _schama.Get<JsonObject[]>("searchColumns");
                    var _sort_hc = _schama.Get<JsonObject[]>("sortColumns");
                    if (_search_hc != null) {
                        _search_hc.Select(p => {
                            new JsonObject(p.ToArray())["dataIndex"] = tplEngineService.RenderTextTemplate(p["dataIndex"].ToString(), name_mapping_hc, TemplateFormat.Double);
                            return p;
                        }).Where(p=> p.ContainsKey("dataIndex") && p["dataIndex"] != null);
                    }
                    if (_sort_hc != null) {
                        _sort_hc.Select(p => {
                            new JsonObject(p.ToArray())["name"] = tplEngineService.RenderTextTemplate(p["name"].ToString(), name_mapping_hc, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("name") && p["name"] != null);
                    }
                    _schema.Add("searchColumns", _search_hc);
                    _schema.Add("sortColumns", _sort_hc);
                    // Function bodies are rendered with the hash-code mapping, so scripts that
                    // name fields use the same codes as the renamed columns.
                    var Functions_hc = _schama.Get<JsonObject[]>("functions").Select(p => {
                        JsonObject view = new JsonObject();
                        view.Add("name", p["name"].ToString());
                        view.Add("body", tplEngineService.RenderTextTemplate(p["body"].ToString(), name_mapping_hc, TemplateFormat.Double));
                        return view;
                    }).ToArray();
                    _schema.Add("functions", Functions_hc);
                    break;
                // Short-code mode works like hash-code mode, but it uses ShortCode for both the
                // visible names and the template mapping.
                case NameObfuscateType.ShortCode:
                    //用于渲染字段模板(解析字段名)的字段对照集合
                    JsonObject name_mapping_sc = new JsonObject(_schama.Get<JsonObject[]>("fields").Select(p => new KeyValuePair<string, object>(p["Name"].ToString(), p["ShortCode"])).ToArray());
                    // Each form field is copied, its name is replaced by its short code, and the
                    // four code keys are removed.
                    _schema.Add("formFields", _schama.Get<JsonObject[]>("formFields").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        // The visible name becomes the field's short code.
                        view["name"] = view["shortcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_sc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());

                    // Grid columns take the same short-code renaming as form fields.
                    _schema.Add("gridColumns", _schama.Get<JsonObject[]>("gridColumns").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        view["name"] = view["shortcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_sc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());
                    var _search_sc = _schama.Get<JsonObject[]>("searchColumns") ;
                    var _sort_sc = _schama.Get<JsonObject[]>("sortColumns");
                    if (_search_sc != null) {
                        _search_sc.Select(p => {
                            new JsonObject(p.ToArray())["dataIndex"] = tplEngineService.RenderTextTemplate(p["dataIndex"].ToString(), name_mapping_sc, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("dataIndex") && p["dataIndex"] != null);
                    }
                    if (_sort_sc != null) {
                        _sort_sc.Select(p => {
                            new JsonObject(p.ToArray())["name"] = tplEngineService.RenderTextTemplate(p["name"].ToString(), name_mapping_sc, TemplateFormat.Double);
                            return p; 
                        }).Where(p => p.ContainsKey("name") && p["name"] != null);
                    }
                    _schema.Add("searchColumns", _search_sc);
                    _schema.Add("sortColumns", _sort_sc);
                    // Function bodies are rendered with the short-code mapping, and each function
                    // keeps its name.
                    var Functions_sc = _schama.Get<JsonObject[]>("functions").Select(p => {
                        JsonObject view = new JsonObject();
                        view.Add("name",p["name"].ToString());
                        view.Add("body", tplEngineService.RenderTextTemplate(p["body"].ToString(), name_mapping_sc, TemplateFormat.Double));
                        return view;
                    }).ToArray();
                    _schema.Add("functions", Functions_sc);
                    break;
                case NameObfuscateType.IndexCode:
                    //用于渲染字段模板(解析字段名)的字段对照集合
                    JsonObject name_mapping_ic = new JsonObject(_schama.Get<JsonObject[]>("fields").Select(p => new KeyValuePair<string, object>(p["Name"].ToString(), p["ShortCode"])).ToArray());
                    // Form fields in this mode take their index code as the visible name. The
                    // copy, strip and render steps match the other modes.
                    _schema.Add("formFields", _schama.Get<JsonObject[]>("formFields").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        // The visible name becomes the field's index code.
                        view["name"] = view["indexcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_ic, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());

                    // Grid columns are renamed to their index code, as the form fields are.
                    _schema.Add("gridColumns", _schama.Get<JsonObject[]>("gridColumns").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        view["name"] = view["indexcode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_ic, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());
                    var _search_ic = _schama.Get<JsonObject[]>("searchColumns");
                    var _sort_ic = _schama.Get<JsonObject[]>("sortColumns");
                    if (_search_ic != null) {
                        _search_ic.Select(p => {
                            new JsonObject(p.ToArray())["dataIndex"] = tplEngineService.RenderTextTemplate(p["dataIndex"].ToString(), name_mapping_ic, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("dataIndex") && p["dataIndex"] != null);
                    }
                    if (_sort_ic != null) {
                        _sort_ic.Select(p => {
                            new JsonObject(p.ToArray())["name"] = tplEngineService.RenderTextTemplate(p["name"].ToString(), name_mapping_ic, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("name") && p["name"] != null);
                    }
                    _schema.Add("searchColumns", _search_ic);
                    _schema.Add("sortColumns", _sort_ic);
                    var Functions_ic = _schama.Get<JsonObject[]>("functions").Select(p => {
                        JsonObject view = new JsonObject();
                        view.Add("name", p["name"].ToString());
                        view.Add("body", tplEngineService.RenderTextTemplate(p["body"].ToString(), name_mapping_ic, TemplateFormat.Double));
                        return view;
                    }).ToArray();
                    _schema.Add("functions", Functions_ic);
                    break;

                case NameObfuscateType.DynamicCode:
                    //用于渲染字段模板(解析字段名)的字段对照集合
                    JsonObject name_mapping_dc = new JsonObject(_schama.Get<JsonObject[]>("fields").Select(p => new KeyValuePair<string, object>(p["Name"].ToString(), p["ShortCode"])).ToArray());

                    // Form fields in this mode take their dynamic code as the visible name. The
                    // copy, strip and render steps match the other modes.
                    _schema.Add("formFields", _schama.Get<JsonObject[]>("formFields").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        // The visible name becomes the field's dynamic code.
                        view["name"] = view["dynamiccode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_dc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());

                    // Grid columns are renamed to their dynamic code, as the form fields are.
                    _schema.Add("gridColumns", _schama.Get<JsonObject[]>("gridColumns").Select(p => {
                        JsonObject view = new JsonObject(p.ToArray());
                        view.Remove("name");
                        view["name"] = view["dynamiccode"];
                        view.Remove("hashcode");
                        view.Remove("shortcode");
                        view.Remove("indexcode");
                        view.Remove("dynamiccode");
                        if (view.ContainsKey("formatString") && view["formatString"] != null) {
                            view["formatString"] = tplEngineService.RenderTextTemplate(view["formatString"].ToString(), name_mapping_dc, TemplateFormat.Double);
                        }
                        return view;
                    }).ToArray());
                    var _search_dc = _schama.Get<JsonObject[]>("searchColumns");
                    var _sort_dc = _schama.Get<JsonObject[]>("sortColumns");
                    if (_search_dc != null) {
                        _search_dc.Select(p => {
                            new JsonObject(p.ToArray())["dataIndex"] = tplEngineService.RenderTextTemplate(p["dataIndex"].ToString(), name_mapping_dc, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("dataIndex") && p["dataIndex"] != null);
                    }
                    if (_sort_dc != null) {
                        _sort_dc.Select(p => {
                            new JsonObject(p.ToArray())["name"] = tplEngineService.RenderTextTemplate(p["name"].ToString(), name_mapping_dc, TemplateFormat.Double);
                            return p;
                        }).Where(p => p.ContainsKey("name") && p["name"] != null);
                    }
                    _schema.Add("searchColumns", _search_dc);
                    _schema.Add("sortColumns", _sort_dc);
                    var Functions_dc = _schama.Get<JsonObject[]>("functions").Select(p => {
                        JsonObject view = new JsonObject();
                        view.Add("name", p["name"].ToString());
                        view.Add("body", tplEngineService.RenderTextTemplate(p["body"].ToString(), name_mapping_dc, TemplateFormat.Double));
                        return view;
                    }).ToArray();
                    _schema.Add("functions", Functions_dc);
                    break;
            }
            return _schema;
        }

        /// <summary>
        /// model元数据声明
        /// </summary>
        void Initial(System.Type type)
        {
            // Guard against building a schema twice when the type is already cached.
            if (base.Contains(type.GUID.ToString()))
            {
                // Returning here keeps an existing entry untouched, so calling Initial twice for
                // one type reflects only once.
                return;
            }
            // These four lists become the fields, formFields, gridColumns and functions arrays of
            // the stored schema, in the order items are added.
            List<JsonObject> _fields = new List<JsonObject>();
            List<JsonObject> _formFields = new List<JsonObject>();
            List<JsonObject> _gridColumns = new List<JsonObject>();
            List<JsonObject> _functions = new List<JsonObject>();
            // Without metadata for the type there is nothing to describe, so nothing is cached.
            var mytype = MyType.GetType(type);
            if (mytype == null) { return; }

            // The properties are copied into a List so they can be sorted in place without
            // changing the collection that MyType returns.
            List<PropertyInfo> PropertyInfos = new List<PropertyInfo>(mytype.GetAllProperties());
            //属性排序
            PropertyInfos.Sort(delegate (PropertyInfo p1, PropertyInfo p2) {
                // A zero result leaves the relative order of a null pair to the sort.
                if (p1 == null || p2 == null) { return 0; }
                // Properties are ordered by their table field's ColumnIndex. For example,
                // ColumnIndex 3 against 5 returns -2, so the property at 3 comes first. A property
                // without a table field compares as larger and moves toward the end.
                var p1field = mytype.GetTableField(p1.Name);
                if (p1field == null) { return 200; }
                var p2field = mytype.GetTableField(p2.Name);
                if (p2field == null) { return -200; }
                return p1field.ColumnIndex - p2field.ColumnIndex;
            });
            // This variable is reassigned for every property in the loop. Keeping it outside the
            // loop only scopes it for the whole method.
            ITableField tabfield = null;
            IPropertyValueRule propertyValueRule = null;


            JsonObject formfield = null;
            // This first grid entry is the row-number column; it is always at index 0 ahead of
            // every property column.
            var griditem = new JsonObject();

            JsonObject fieldItem = null;
            //序列号
            griditem.Set("text", "序号");
            griditem.Set("xtype", "index");
            // The row-number column has a fixed width of 40, is marked fixed, and has index 0, so
            // it sorts before the real columns.
            griditem.Set("width", 40);
            griditem.Set("fixed", true);
            griditem.Set("index", 0);
            _gridColumns.Add(griditem);
            
            // Properties are visited in the sorted ColumnIndex order. That order becomes the order
            // of the fields, form and grid lists, after the row-number column.
            foreach (var item in PropertyInfos)
            {
                // Properties marked secret are left out of every list: fields, form and grid.
                if (item.GetCustomAttribute<SecretFieldAttribute>() != null)
                {
                    continue;
                }
                // A missing PropertyViewAttribute makes every visibility and access flag below
                // take its permissive default.
                var propview = item.GetCustomAttribute<PropertyViewAttribute>();
                // With no PropertyViewAttribute a property is shown and editable everywhere; the
                // two hidden flags default to false.
                bool isFormEditable = propview == null || (propview.Flag & ViewFlag.VisbileOnDetail) == ViewFlag.VisbileOnDetail;
                // Each flag is tested with a mask, so several flags can be combined. For example,
                // Flag = VisbileOnList | CanRead makes the property a readable grid column, but it
                // is not in the form and not editable.
                bool isGridColumnable = propview == null || (propview.Flag & ViewFlag.VisbileOnList) == ViewFlag.VisbileOnList;
                bool isEditable = propview == null || (propview.Flag & ViewFlag.CanWrite) == ViewFlag.CanWrite;
                bool isReadable = propview == null || (propview.Flag & ViewFlag.CanRead) == ViewFlag.CanRead;
                // The hidden flags keep the entry in the output but, at the end of the loop, force
                // its xtype to "hidden".
                bool isFormHidden = propview != null && ((propview.Flag & ViewFlag.HiddenOnDetail) == ViewFlag.HiddenOnDetail);
                bool isGridColumnHidden = propview != null && ((propview.Flag & ViewFlag.HiddenOnList) == ViewFlag.HiddenOnList);

                // Fresh objects for each property; the form and grid entries are still filled even
                // when they are not added to their lists, so the code below can set them without
                // extra checks.
                formfield = new JsonObject();
                griditem = new JsonObject();
                fieldItem = new JsonObject();

                // The table field supplies the caption, column index, length, data type and the
                // four name codes for this property.
                tabfield = mytype.GetTableField(item.Name);

                /***************普通属性*********************/
                //字段属性未定义
                if (tabfield == null)
                {
                    // Without a table field, the property's own name serves as label and grid
                    // text, and index 0 is used. The xtype is then chosen from the property's CLR
                    // type code.
                    formfield.Set("label", item.Name);
                    formfield.Set("index", 0);
                    griditem.Set("text", item.Name);
                    griditem.Set("index", 0);
                    //默认数据类型定义
                    switch (System.Type.GetTypeCode(item.PropertyType))
                    {
                        // A bool property is a checkbox in the form and a bool column in the grid.
                        // The grid column needs a key member to address rows.
                        case TypeCode.Boolean:
                            formfield.Set("xtype", "checkbox");
                            griditem.Set("xtype", "bool");
                            griditem.Set("width", 40);
                            // The id property is preferred as key member and the key property is
                            // the fallback. When neither exists the value is null.
                            if (mytype.IdProperty != null) { griditem.Set("keyMember", mytype.IdProperty.Name); } else { griditem.Set("keyMember", mytype.KeyProperty?.Name); }
                            break;
                        // DateTime properties without a table field use the fixed "yyyy-MM-dd"
                        // format in both form and grid.
                        case TypeCode.DateTime:
                            formfield.Set("xtype", "date");
                            formfield.Set("formatString", "yyyy-MM-dd");
                            griditem.Set("xtype", "date");
                            griditem.Set("formatString", "yyyy-MM-dd");
                           griditem.Set("width", 80);
                            break;
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            formfield.Set("xtype", "number");
                            // The form precision is stored as the string "0.00", while the grid
                            // precision below is the number 0.
                            formfield.Set("precision", "0.00");

                            griditem.Set("xtype", "number");
                            griditem.Set("width", 60);
                            griditem.Set("precision", 0);

                            break;
                        case TypeCode.Byte:
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                        case TypeCode.Single:
                            // Type.GetTypeCode returns an enum's underlying type code, so enums
                            // backed by integral types arrive in this branch.
                            if (item.PropertyType.IsEnum)
                            {
                                // Inside this branch tabfield is null, so the lifted DataType is
                                // null and the default case applies. The enum is then shown as
                                // centred text carrying its type's full name.
                                switch (tabfield?.DataType)
                                {
                                    case BaseDataType.Int:
                                    case BaseDataType.Numeric:
                                    case BaseDataType.DateTime:
                                        break;
                                    default:
                                        formfield.Set("xtype", "text");
                                        formfield.Set("enum", item.PropertyType.FullName);
                                        griditem.Set("xtype", "string");
                                        griditem.Set("align", "center");
                                        griditem.Set("enum", item.PropertyType.FullName);
                                        break;
                                }
                            }
                            else
                            {
                                formfield.Set("xtype", "number");
                                if (propertyValueRule != null)
                                {
                                    formfield.Set("min", propertyValueRule.Min);
                                    formfield.Set("max", propertyValueRule.Max);
                                }
                                griditem.Set("xtype", "number");
                            }
                            // Every value in this group, enum or numeric, gets a grid width of 60.
                            griditem.Set("width", 60);
                            break;
                        // All other type codes, such as String, are treated as free text. The grid
                        // column is wide, left-aligned and kept on one line.
                        default:
                            formfield.Set("xtype", "text");
                            formfield.Set("maxlength", tabfield?.Length);
                            if (propertyValueRule != null)
                            {
                                formfield.Set("maxlength", propertyValueRule.Max < tabfield?.Length ? propertyValueRule.Max : tabfield?.Length);
                                formfield.Set("pattern", propertyValueRule.RegularExpress);
                                formfield.Set("TrimType", propertyValueRule.TrimType.ToString());
                            }

                            griditem.Set("xtype", "string");
                            griditem.Set("align", "left");
                            griditem.Set("width", 300);
                            griditem.Set("nobr", true);
                            break;
                    }
                }
                
                // These overrides are filled from attributes further down and are applied only at
                // the end of the loop, so they win over the type-based defaults.
                string dataType = "";
                string column_xtype = "";
                string column_xtype_align = "";

                // Every property that is not secret gets a "fields" entry; its Name and codes form
                // the mapping used by GetSchemaInfo.
                _fields.Add(fieldItem);
                
                // The "Name" and code entries set here are what GetSchemaInfo reads from "fields"
                // to build its name mappings.
                fieldItem.Set("Name", item.Name);
                fieldItem.Set("HashCode", tabfield?.HashCode);
                fieldItem.Set("ShortCode", tabfield?.ShortCode);
                fieldItem.Set("IndexCode", tabfield?.IndexCode);
                fieldItem.Set("DynamicCode", tabfield?.DynamicCode);
                // The full CLR type name lets the client tell value types apart when the column
                // data type alone does not.
                fieldItem.Set("ValueType", item.PropertyType.FullName);
                fieldItem.Set("Editable", isEditable);
                fieldItem.Set("Readable", isReadable);

                // Only form-editable properties appear in the form list; the four codes are kept
                // so GetSchemaInfo can pick one as the visible name.
                if (isFormEditable)
                {
                    // The object is added before its keys are set. Because the list holds the
                    // reference, every later Set call, including the overrides at the end of the
                    // loop, still shows in the stored schema.
                    _formFields.Add(formfield);
                    formfield.Set("name", item.Name);
                    formfield.Set("hashcode", tabfield?.HashCode);
                    formfield.Set("shortcode", tabfield?.ShortCode);
                    formfield.Set("indexcode", tabfield?.IndexCode);
                    formfield.Set("dynamiccode", tabfield?.DynamicCode);
                    formfield.Set("editable", isEditable);
                    formfield.Set("readable", isReadable);
                    // "readonly" is always the opposite of "editable".
                    formfield.Set("readonly", !isEditable);
                }
                // Grid columns start out as not sortable.
                if (isGridColumnable)
                {
                    // Grid columns are added by reference in the same way, so later Set calls on
                    // griditem reach the stored column.
                    _gridColumns.Add(griditem);
                    griditem.Set("name", item.Name);
                    griditem.Set("hashcode", tabfield?.HashCode);
                    griditem.Set("shortcode", tabfield?.ShortCode);
                    griditem.Set("indexcode", tabfield?.IndexCode);
                    griditem.Set("dynamiccode", tabfield?.DynamicCode);
                    griditem.Set("editable", isEditable);
                    griditem.Set("readable", isReadable);
                    // Only a ColumnViewXtypeAttribute Config entry can change this default,
                    // because no other code in this method sets "sortable".
                    griditem.Set("sortable", false);
                }

                //获取由验证规则项注解类声明的验证规则
                propertyValueRule = mytype.GetPropertyValueRule(item);
                // "required" comes straight from the rule's NotEmpty flag.
                if (propertyValueRule != null){ formfield.Set("required",propertyValueRule.NotEmpty); }
                
                // With a table field, its metadata is copied into the fields entry. Its Caption
                // and ColumnIndex become the form label, the grid text and the index of both
                // entries.
                if (tabfield!=null) {
                    fieldItem.Set("Caption", tabfield.Caption);
                    fieldItem.Set("ColumnName", tabfield.ColumnName);
                    fieldItem.Set("ColumnIndex", tabfield.ColumnIndex);
                    fieldItem.Set("DataType", tabfield.DataType.ToString());
                    fieldItem.Set("DefaultValue", tabfield.DefaultValue);
                    fieldItem.Set("Length", tabfield.Length);
                    fieldItem.Set("NotNull", tabfield.NotNull);
                    fieldItem.Set("PrecisionMS", tabfield.PrecisionMS);
                    fieldItem.Set("Scale", tabfield.Scale);
                    fieldItem.Set("Unique", tabfield.Unique);

                    // Label and index set here replace any earlier values for this property.
                    formfield.Set("label", tabfield.Caption);
                    formfield.Set("index", tabfield.ColumnIndex);
                    griditem.Set("text", tabfield.Caption);
                    griditem.Set("index", tabfield.ColumnIndex);
                    // View fields also record which field they join on and which field they copy
                    // from; the foreign-key selector below uses these to add columns.
                    if (tabfield is IViewField)
                    {
                        // The cast is safe because of the type test above. OnField is copied to
                        // the form entry too, while FromField stays only in "fields".
                        var viewfield = tabfield as IViewField;
                        fieldItem.Set("OnField", viewfield.OnField);
                        fieldItem.Set("FromField", viewfield.FromField);
                        formfield.Set("onField", viewfield.OnField);
                        // A width of 150 is the default for view fields. The data-type branches
                        // below can overwrite it.
                        griditem.Set("width", 150);
                    }
                    //冗余字段
                    if (tabfield.IsRedundance)
                    {
                        // A redundant field is shown as a read-only label in the form and as a
                        // template column in the grid.
                        formfield.Set("xtype", "label");
                        griditem.Set("xtype", "template");
                        griditem.Set("align", "left");
                        // Column width is bucketed by field length: under 50 gives 50, 50–99 gives
                        // 100, 100–250 gives 150, over 250 gives 300. Example: length 120 gives
                        // 150.
                        griditem.Set("width", tabfield.Length < 100 ? (tabfield.Length<50 ? 50 : 100) : (tabfield.Length > 250 ? 300 : 150));
                        // Only short fields (under 50) are kept to one line.
                        griditem.Set("nobr", tabfield.Length < 50);
                    }
                    else
                    {
                        //普通字段
                        switch (tabfield.DataType)
                        {
                            //日期时间
                            case BaseDataType.DateTime:
                                // Both form and grid get the same format string, so the date looks
                                // the same in both views.
                                var dateformat = item.GetCustomAttribute<DateTimeFormatAttribute>();
                                // A DateTimeFormatAttribute overrides the default "yyyy-MM-dd"
                                // format.
                                string formatString = dateformat == null ? "yyyy-MM-dd" : dateformat.FormatString;
                                formfield.Set("xtype", "date");
                                formfield.Set("formatString", formatString);
                                griditem.Set("xtype", "date");
                                griditem.Set("formatString", formatString);
                                griditem.Set("width", 80);
                                // The grid precision comes from the table field's PrecisionMS.
                                griditem.Set("precision", tabfield.PrecisionMS);
                                break;
                            //整数
                            case BaseDataType.Int:
                                // A bool stored as an integer column is shown as a checkbox; the
                                // grid needs the id property, or else the key property, as its key
                                // member.
                                if (TypeCode.Boolean == System.Type.GetTypeCode(item.PropertyType)) {
                                    // Form and grid both use a checkbox in "check" mode with a
                                    // width of 40.
                                    formfield.Set("xtype", "checkbox");
                                    formfield.Set("mode", "check");
                                    griditem.Set("xtype", "checkbox");
                                    griditem.Set("mode", "check");
                                    griditem.Set("width", 40);
                                    // As for the untyped bool above, the grid key member is the id
                                    // property, or else the key property.
                                    if (mytype.IdProperty != null) { griditem.Set("keyMember", mytype.IdProperty.Name); } else { griditem.Set("keyMember", mytype.KeyProperty?.Name); }
                                } else {
                                    // The date format attribute is read again here because this
                                    // branch handles integer columns, not DateTime ones.
                                    var dateformat1 = item.GetCustomAttribute<DateTimeFormatAttribute>();
                                    // An integer column holding a DateTime, or carrying a date
                                    // format attribute, is treated as a numeric timestamp.
                                    if (item.PropertyType == typeof(System.DateTime) || dateformat1!=null) {
                                        // Without an explicit format, a stored length over 10 adds
                                        // the time part. Example: length 13 gives "yyyy-MM-dd
                                        // hh:mm:ss".
                                        var _formatstr = dateformat1 == null ? "yyyy-MM-dd" + (tabfield.Length > 10 ? " hh:mm:ss" : "") : dateformat1.FormatString;
                                        // The three tests below cover every length, so the
                                        // starting value of 3 is always replaced. For example,
                                        // length 10 gives 0, length 13 gives 3 and length 16 gives
                                        // 6.
                                        var _precision = 3;
                                        // The precision follows the stored length: under 13 gives
                                        // 0, exactly 13 gives 3, over 13 gives 6.
                                        if (tabfield.Length < 13) { _precision = 0; }
                                        if (tabfield.Length == 13) { _precision = 3; }
                                        if (tabfield.Length > 13) { _precision = 6; }

                                        // A "timestamp" xtype tells the client that the integer
                                        // holds a time value to be shown with the computed format
                                        // and precision.
                                        formfield.Set("xtype", "timestamp");
                                        formfield.Set("precision", _precision);
                                        formfield.Set("formatString", _formatstr);
                                        if (propertyValueRule != null) {
                                            formfield.Set("min", propertyValueRule.Min);
                                            formfield.Set("max", propertyValueRule.Max);
                                        }
                                        griditem.Set("xtype", "timestamp");
                                        griditem.Set("width", 80);
                                        formfield.Set("formatString", _formatstr);
                                        griditem.Set("precision", _precision);
                                    } else {
                                        // A plain integer column is a number whose precision is
                                        // the column Scale, in both form and grid.
                                        formfield.Set("xtype", "number");
                                        formfield.Set("precision", tabfield.Scale);
                                        griditem.Set("xtype", "number");
                                        griditem.Set("width", 60);
                                        griditem.Set("precision", tabfield.Scale);
                                    }
                                }
                                break;
                            //数值
                            case BaseDataType.Numeric:
                                // A Numeric column takes its precision from the column Scale. When
                                // a value rule exists, its Min and Max bound the form input.
                                formfield.Set("xtype", "number");
                                formfield.Set("precision", tabfield.Scale);
                                if (propertyValueRule != null){
                                    formfield.Set("min", propertyValueRule.Min);
                                    formfield.Set("max", propertyValueRule.Max);
                                }
                                griditem.Set("xtype", "number");
                                griditem.Set("width", 60);
                                griditem.Set("precision", tabfield.Scale);
                                break;
                            //备注
                            case BaseDataType.Text:
                                // A Text column becomes a textarea in both form and grid. The
                                // form's maxlength starts at the column length.
                                formfield.Set("xtype", "textarea");
                                formfield.Set("maxlength", tabfield.Length);
                                if (propertyValueRule != null){
                                    // The smaller of the rule's Max and the column length is used.
                                    // For example, a rule Max of 200 and a length of 500 give a
                                    // maxlength of 200.
                                    formfield.Set("maxlength", propertyValueRule.Max < tabfield.Length ? propertyValueRule.Max : tabfield.Length);
                                    formfield.Set("pattern", propertyValueRule.RegularExpress);
                                    formfield.Set("TrimType", propertyValueRule.TrimType.ToString());
                                }
                                griditem.Set("xtype", "textarea");
                                // Uses the same width and one-line rules as redundant fields.
                                griditem.Set("width", tabfield.Length < 100 ? (tabfield.Length < 50 ? 50 : 100) : (tabfield.Length > 250 ? 300 : 150));
                                griditem.Set("nobr", tabfield.Length < 50);
                                break;
                            default:
                                // Enum properties on columns that are not DateTime, Int, Numeric
                                // or Text are shown as enum selectors that name the enum's full
                                // type.
                                if (item.PropertyType.IsEnum)
                                {
                                    string enumType = item.PropertyType.FullName;
                                    // A flags-style enum (one marked BitEnum) stored as Int32 gets
                                    // a multi-select control; every other enum gets a combobox.
                                    if (tabfield.DataType == BaseDataType.Int && item.PropertyType.GetCustomAttribute<BitEnumAttribute>() != null){
                                        // The multi-select control lets the client combine several
                                        // flag values into one integer.
                                        formfield.Set("xtype", "mulitiselect-enum");
                                        formfield.Set("enum", enumType);
                                        // "code" is chosen only for string columns; inside this
                                        // branch the column is Int32, so the value is always
                                        // "value".
                                        formfield.Set("valueMember", tabfield.DataType == BaseDataType.String ? "code" : "value");
                                        griditem.Set("xtype", "mulitiselect-enum");
                                        griditem.Set("enum", enumType);
                                        griditem.Set("valueMember", tabfield.DataType == BaseDataType.String ? "code" : "value");
                                        griditem.Set("width", 100);
                                        griditem.Set("nobr", true);
                                    }else{
                                        // A regular enum is a single-choice combobox. A String
                                        // column stores the enum code and any other column stores
                                        // its value.
                                        formfield.Set("xtype", "combobox-enum");
                                        formfield.Set("enum", enumType);
                                        formfield.Set("valueMember", tabfield.DataType == BaseDataType.String ? "code" : "value");
                                        griditem.Set("xtype", "combobox-enum");
                                        griditem.Set("enum", enumType);
                                        griditem.Set("valueMember", tabfield.DataType == BaseDataType.String ? "code" : "value");
                                        griditem.Set("width", 100);
                                        griditem.Set("nobr", true);
                                    }

                                }
                                else 
                                {
                                    // Any other column type is shown as text. The form's maxlength
                                    // starts at the column length.
                                    formfield.Set("xtype", "text");
                                    formfield.Set("maxlength", tabfield.Length);
                                    if (propertyValueRule != null) {
                                        // The smaller of the rule's Max and the column length is
                                        // used. For example, Max 30 with length 50 gives 30.
                                        formfield.Set("maxlength", propertyValueRule.Max < tabfield.Length ? propertyValueRule.Max : tabfield.Length);
                                        formfield.Set("pattern", propertyValueRule.RegularExpress);
                                        formfield.Set("TrimType", propertyValueRule.TrimType.ToString());
                                    }
                                    griditem.Set("xtype", "string");
                                    griditem.Set("align", "left");
                                    // The width follows the length buckets of redundant fields.
                                    // For example, length 80 gives 100, and length 300 gives 300.
                                    griditem.Set("width", tabfield.Length < 100 ? (tabfield.Length < 50 ? 50 : 100) : (tabfield.Length > 250 ? 300 : 150));
                                    griditem.Set("nobr", tabfield.Length < 50);
                                }
                                break;
                        }
                    }
                }

                // Attribute overrides for the form apply only to fields shown in the form; Config
                // entries are applied last and overwrite any key set before them.
                if (isFormEditable)
                {
                    //标识字段的界面类型
                    var xType = item.GetCustomAttribute<FieldViewAttribute>();
                    // The attribute's XType is only recorded here. It is applied after the
                    // foreign-key and privacy steps, so it can override the xtype those steps set.
                    if (xType!=null) {
                        dataType = xType.XType;
                        // A non-empty FormatString from the attribute replaces any format set by
                        // the data-type branches.
                        if (!string.IsNullOrEmpty(xType.FormatString)) {
                            formfield.Set("formatString", xType.FormatString);
                        }

                        if(xType.Config!=null)
                        {
                            // Config entries are set in order, so a Config key can overwrite any
                            // value set earlier, such as xtype, width or formatString.
                            foreach (var kv in xType.Config)
                            {
                                formfield.Set(kv.Key, kv.Value);
                            }
                        }
                    }
                }
                if (isGridColumnable)
                {
                    // The column attribute's XType and Align are applied at the end of the loop.
                    // Its FormatString and Config apply right away.
                    var xType_1 = item.GetCustomAttribute<ColumnViewXtypeAttribute>();
                    if (xType_1 != null)
                    {
                        column_xtype = xType_1.XType;
                        // The align value is lower-cased to match the lower-case align values set
                        // elsewhere, such as "left" and "center".
                        column_xtype_align = xType_1.Align.ToString().ToLower();
                        // A non-empty format string replaces the type-based one.
                        // ColumnViewFormatStringAttribute entries below can replace it again.
                        if (!string.IsNullOrEmpty(xType_1.FormatString)) {
                            griditem.Set("formatString", xType_1.FormatString);
                        }

                        if (xType_1.Config != null)
                        {
                            foreach (var kv in xType_1.Config)
                            {
                                // Config values are set in order, and a later duplicate key
                                // overwrites an earlier one.
                                griditem.Set(kv.Key, kv.Value);
                            }
                        }
                    }
                    //格式化字符串
                    var _formatString = item.GetCustomAttributes<ColumnViewFormatStringAttribute>();
                    // Several format-string attributes are joined in the order they are returned,
                    // with no separator.
                    if (_formatString.Count() > 0)
                    {
                        // For example, format strings "A" and "B" give "AB".
                        var gridFormatString = string.Join("", _formatString.Select(p => p.FormatString).ToArray());
                        griditem.Set("formatString", gridFormatString);
                    }
                    //格式化函数
                    var _formatFunction = item.GetCustomAttribute<ColumnViewFormatFunctionAttribute>();
                    // The function attribute adds a named formatter whose body is rendered with
                    // the field mapping in GetSchemaInfo.
                    if (_formatFunction != null)
                    {
                        // The function name is "format" followed by the property name, which gives
                        // one name per property; GetSchemaInfo renders its body with the
                        // field-name mapping.
                        var _function_name = "format" + item.Name;
                        // The grid column refers to the formatter by name, and the functions list
                        // holds its body under the same name.
                        griditem.Set("format", _function_name);
                        _functions.Add(new JsonObject() { { "name", _function_name },{ "body",_formatFunction.FormatFunction } });
                    }
                    //格式化控件
                    var _formatControl = item.GetCustomAttributes<ColumnViewFormatControlAttribute>();
                    // When control attributes are present they produce a function under the same
                    // name, so both a format function and a control function can be listed for one
                    // property.
                    if (_formatControl.Count() > 0)
                    {
                        var _function_name = "format" + item.Name;
                        griditem.Set("format", _function_name);
                        // Control codes are joined with commas inside an array literal. For
                        // example, codes x and y give the body "function(row,sender){var me =
                        // this; return [x,y]}".
                        var _controlstr1 = string.Join(",", _formatControl.Select(p => p.Code).ToArray());
                        //格式化函数
                        var _function = "function(row,sender){var me = this; return [" + _controlstr1 + "]}";
                        _functions.Add(new JsonObject() { { "name", _function_name },{ "body",_function } });
                    }
                }
                /*外键和联动字段*/
                //外键
                var _fk = item.GetCustomAttribute<ForeignerKeyAttribute>();
                // A foreign key replaces the type-based xtype with "text-fk" in both form and
                // grid. The selector holds what the client needs to look up the referenced model.
                if (_fk != null)
                {
                    formfield.Set("xtype", "text-fk");
                    griditem.Set("xtype", "text-fk");
                    // Foreign-key grid columns are set to width 100, replacing the width chosen
                    // earlier.
                    griditem.Set("width", 100);
                    
                    List<object> _fk_xtypeConfigItems = new List<object>();
                    // Without configured columns the selector shows the key, a description
                    // template and every view field that joins on this property's column, matched
                    // without regard to case.
                    if (_fk.GridColumns.Length == 0)
                    {
                        // The two default selector columns show the key column and a template that
                        // renders TextColumnFormatString as the description.
                        _fk_xtypeConfigItems.AddRange(new object[] { new { dataIndex = _fk.KeyColumn, text = "键 值", nobr = false }, new { xtype = "template", formatString = _fk.TextColumnFormatString, text = "描 述", nobr = true } });
                        // The property's own table field supplies the column name that view fields
                        // are matched against through their OnField.
                        var fkField = mytype.GetTableField(item.Name); 
                        // This depends on the view fields having come earlier in the property
                        // order; only fields already in _fields are found.
                        var fkSub = _fields.Where(p => p["OnField"]?.ToString().ToLower() == fkField.ColumnName.ToLower()).ToArray();
                        // Each matching view field adds a selector column that shows its FromField
                        // under its Caption.
                        _fk_xtypeConfigItems.AddRange(
                              fkSub.Select(p => new { dataIndex = p["FromField"]?.ToString(), text = p["Caption"]?.ToString() }).ToArray()
                            );
                    }
                    else
                    {
                        // With configured columns each column's caption comes from the target
                        // model's metadata, and the column name itself is used when no caption is
                        // found.
                        IMyType schema_fk = MyType.GetType(_fk.ModelType);
                        // Each configured column name is looked up in the target model's metadata
                        // for its caption.
                        _fk_xtypeConfigItems.AddRange(
                           _fk.GridColumns.Select(p =>
                           {
                                var _ss = schema_fk.GetTableField(p);
                                // For example, a column "Code" whose table field caption is "Code
                                // No" is titled "Code No", and an unknown column keeps the title
                                // "Code".
                                return new JsonObject() { { "dataIndex", p }, { "text", _ss == null ? p : _ss.Caption } };
                            }).ToArray()
                           );
                    }

                    // The same selector object is shared by the form and grid entries.
                    var _fk_xtypeConfig = new { modelType = _fk.ModelType.FullName, keyMember = _fk.KeyColumn, textMember = _fk.TextColumnFormatString, title = _fk.SelectorTitle, width = 1200, columns = _fk_xtypeConfigItems.ToArray(), filter = (object)_fk.Filter };
                    // The selector object is the same instance on both entries, so the form and
                    // grid describe one lookup.
                    formfield.Set("selector", _fk_xtypeConfig);
                    griditem.Set("selector", _fk_xtypeConfig); 
                }
                //联动外键
                var _linkfk = item.GetCustomAttribute<LinkageForeignerKeyAttribute>();
                // The linkage key takes its model type from a format string instead of a type
                // name; it is otherwise built like the default foreign-key selector.
                if (_linkfk != null)
                {
                    // The linkage key also turns the form and grid entries into "text-fk" with a
                    // grid width of 100.
                    formfield.Set("xtype", "text-fk");
                    griditem.Set("xtype", "text-fk");
                    griditem.Set("width", 100);

                    List<object> _fk_xtypeConfigItems = new List<object>();
                    // The default columns match those of the foreign key, but the description
                    // template comes from TextColumnMemberFormatString.
                    _fk_xtypeConfigItems.AddRange(new object[] { new { dataIndex = _linkfk.KeyColumn, text = "键 值", nobr = false }, new { xtype = "template", formatString = _linkfk.TextColumnMemberFormatString, text = "描 述", nobr = true } });
                    var fkField = mytype.GetTableField(item.Name);
                    var fkSub = _fields.Where(p => p["OnField"]?.ToString().ToLower() == fkField.ColumnName.ToLower()).ToArray();
                    _fk_xtypeConfigItems.AddRange(fkSub.Select(p => new { dataIndex = p["FromField"]?.ToString(), text = p["Caption"]?.ToString() }).ToArray());

                    // The model type here is a format string passed through as-is, so the client
                    // receives a pattern instead of a resolved type name.
                    var _fk_xtypeConfig = new { modelType = _linkfk.ModelTypeFormatString, keyMember = _linkfk.KeyColumn, textMember = _linkfk.TextColumnMemberFormatString, title = _linkfk.SelectorTitle, width = 1200, columns = _fk_xtypeConfigItems.ToArray(), filter = (object)_linkfk.Filter };
                    formfield.Set("selector", _fk_xtypeConfig);
                    griditem.Set("selector", _fk_xtypeConfig);

                }
                //外键值(同一个实体内的[键-值])
                var _fv = item.GetCustomAttribute<ForeignerValueAttribute>();
                // A foreign value uses one column as both key and text.
                if (_fv != null)
                {
                    // A foreign value also uses "text-fk" in form and grid, with a grid width of
                    // 100.
                    formfield.Set("xtype", "text-fk");
                    griditem.Set("xtype", "text-fk");
                    griditem.Set("width", 100);
                    List<object> _fk_xtypeConfigItems = new List<object>();
                    if (_fv.GridColumns.Length == 0)
                    {
                        // Without configured columns the selector shows one column, the value
                        // column.
                        _fk_xtypeConfigItems.AddRange(new object[] { new { dataIndex = _fv.ValueColumn, text = "值", nobr = false } });
                    }
                    else
                    {
                        IMyType schema_fv = MyType.GetType(_fv.ModelType);
                        _fk_xtypeConfigItems.AddRange(
                           _fv.GridColumns.Select(p => {
                                var _ss = schema_fv.GetTableField(p);
                                return new JsonObject() { { "dataIndex", p }, { "text", _ss == null ? p : _ss.Caption } };
                            }
                        ).ToArray()
                           );
                    }

                    // ValueColumn serves as both keyMember and textMember, so the chosen value is
                    // stored and displayed the same way.
                    var _fk_xtypeConfig = new { modelType = _fv.ModelType.FullName, keyMember = _fv.ValueColumn, textMember = _fv.ValueColumn, title = _fv.SelectorTitle, width = 1200, columns = _fk_xtypeConfigItems, filter = (object)_fv.Filter };
                    formfield.Set("selector", _fk_xtypeConfig);
                    griditem.Set("selector", _fk_xtypeConfig);

                }

                //联动字段
                var _linkages = item.GetCustomAttributes<LinkageFieldAttribute>();
                // Count enumerates the attribute sequence, so properties without linkage
                // attributes add no "linkages" key.
                if (_linkages.Count() > 0)
                {
                    List<JsonObject> _linkageConfig = new List<JsonObject>();
                    foreach (var l in _linkages)
                    {
                        // Each entry names the event that triggers the linkage, the target field
                        // and the value member to copy.
                        _linkageConfig.Add(new JsonObject() {
                            { "eventName", l.EventName },
                            { "targetField",l.TargetField},
                            { "valueMemberName",l.ValueMemberName}
                        });
                    }
                    // Every LinkageFieldAttribute on the property becomes one event-to-target
                    // entry on the form field.
                    formfield.Set("linkages", _linkageConfig.ToArray());
                }
                //显示串-当前字段
                var _fme = item.GetCustomAttribute<DisplayMemberAttribute>(true);
                // An inherited display-member attribute turns the grid column into a template and
                // sets the same format string on the form.
                if (_fme != null)
                {
                    // The display format replaces any earlier format string on both entries. The
                    // grid column becomes a template column.
                    formfield.Set("formatString", _fme.DisplayFormatString);
                    griditem.Set("xtype", "template");
                    griditem.Set("formatString", _fme.DisplayFormatString);
                }

                //文件
                var fileFieldAttribute = item.GetCustomAttribute<FileFieldAttribute>();
                // A file field gets an editor description shared by the form and grid entries.
                if(fileFieldAttribute != null){
                    var fileEditor = new JsonObject(){
                        {"text",fileFieldAttribute.Text },
                        {"modelType",type.FullName },
                        {"keyMember",mytype.KeyProperty.Name },
                        {"dataIndexMember",item.Name },
                        {"contentType",fileFieldAttribute.ContentType.ToLower() },
                        {"fileTypes", fileFieldAttribute.AcceptTypes}
                    };
                    formfield.Set("editor", fileEditor);
                    griditem.Set("editor", fileEditor);
                }

                //解密
                if (item.GetCustomAttribute<EncryptedFieldAttribute>() != null)
                {
                    // The continue skips the privacy, xtype, align and hidden steps below. The
                    // entries for this property are already in their lists, so they keep the
                    // values set so far.
                    continue;
                }


                if (item.GetCustomAttribute<PrivacyPropertyAttribute>() != null)
                {
                    // The start index, end index and mask character go to both form and grid, so
                    // both views mask the same span of the value.
                    var fieldtype = item.GetCustomAttribute<PrivacyPropertyAttribute>();
                    // Privacy masking sets both the grid and form xtype, and it can still be
                    // overridden by the hidden flags below.
                    column_xtype = "privacy";
                    dataType = "privacy";
                    formfield.Set("startIndex", fieldtype.StartIndex);
                    formfield.Set("endIndex", fieldtype.EndIndex);
                    formfield.Set("privacyChar", fieldtype.PrivacyChar);
                    griditem.Set("startIndex", fieldtype.StartIndex);
                    griditem.Set("endIndex", fieldtype.EndIndex);
                    griditem.Set("privacyChar", fieldtype.PrivacyChar);
                }
                //字段类型
                if (!string.IsNullOrEmpty(column_xtype))
                {
                    // The column xtype from ColumnViewXtypeAttribute or the privacy step replaces
                    // whatever xtype the earlier steps set.
                    griditem.Set("xtype", column_xtype);
                }
                //界面(编辑界面)类型
                if (!string.IsNullOrEmpty(dataType))
                {
                    // The form xtype from FieldViewAttribute or the privacy step replaces the
                    // earlier one. The hidden flags below can still override it.
                    formfield.Set("xtype", dataType);
                }
                //对齐
                if (!string.IsNullOrEmpty(column_xtype_align))
                {
                    // The align value from ColumnViewXtypeAttribute, already lower-cased, replaces
                    // any earlier align value.
                    griditem.Set("align", column_xtype_align);
                }
                //隐藏表单界面
                if (isFormHidden)
                {
                    // Hidden is applied last, so it wins over every other xtype. The entry is
                    // still sent, so its value stays in the form.
                    formfield.Set("xtype", "hidden");
                }
                //隐藏列表界面
                if (isGridColumnHidden)
                {
                    // The column is sent with a "hidden" xtype instead of being dropped, so its
                    // data stays available to the grid.
                    griditem.Set("xtype", "hidden");
                }
            }

            //搜索字段Search={dataIndex,text,xtype,op}
            var search = type.GetCustomAttributes<SearchColumnViewAttribute>(true).Select(p =>
            {
                // Search columns come from attributes on the model type, inherited ones included,
                // and not from its properties.
                JsonObject column = new JsonObject();
                column.Add("xtype", p.XType);
                column.Add("text", p.Label);
                column.Add("width", p.Width);
                column.Add("dataIndex", p.DataIndex);
                // The stored operator is the value GetValue returns for the attribute's Op.
                column.Add("op", p.Op.GetValue());
                column.Add("group", p.Group);
                if (p.Config != null)
                {
                    foreach (var kv in p.Config)
                    {
                        // Config entries use Set, so they can overwrite the standard keys added
                        // above.
                        column.Set(kv.Key, kv.Value);
                    }
                }
                return column;
            }).ToArray();
            //排序字段
            var sort = type.GetCustomAttributes<SortColumnViewAttribute>(true).Select(p =>
            {
                // Sort columns come from attributes on the model type, inherited ones included.
                // Each holds a name and the value GetValue returns for its direction.
                var sortView = new JsonObject();
                sortView.Add("name", p.Name);
                sortView.Add("direction", p.Direction.GetValue());
                return sortView;
            }).ToArray();

            // CURD attributes on the model type decide which operations each controller type
            // allows.
            var curdConfigs = type.GetCustomAttributes<CURDAttribute>(true);
            // The CURD object is built from the type's attributes. When there are none, it is
            // built from the view and table rules below.
            var curd = new JsonObject();
            // Both null and an empty array count as having no CURD attributes.
            if (curdConfigs == null || curdConfigs.Length == 0)
            {
                // With no CURD attributes, a view model takes them from its base type; when the
                // base type has none either, full CURD is allowed only if the base type is a table
                // and not a view, otherwise read-only.
                var tableType = type.GetCustomAttribute<TableAttribute>(false);
                if (tableType != null && tableType.IsView)
                {
                    // A view model with no CURD attributes of its own uses its base type's CURD
                    // attributes.
                    curdConfigs = type.BaseType.GetCustomAttributes<CURDAttribute>(true);
                    if (curdConfigs == null || curdConfigs.Length == 0)
                    {
                        var  baseTableType = type.BaseType.GetCustomAttribute<TableAttribute>(false);
                        // For example, a view over a base table that is not a view gets
                        // ModelCURDFlag.All. When the base type has no TableAttribute, the result
                        // is Read.
                        curd.Add("name", "*");curd.Add("value", baseTableType != null && !baseTableType.IsView ? ModelCURDFlag.All : ModelCURDFlag.Read);
                    }
                }
                else 
                {
                    // A model that is not a view, or that has no TableAttribute, defaults to full
                    // CURD under the name "*".
                    curd.Add("name", "*"); curd.Add("value", tableType == null || !tableType.IsView ? ModelCURDFlag.All : ModelCURDFlag.Read);
                }
                
            }
            foreach (var p in curdConfigs)
            {
                // an attribute with no controller type holds for every controller ("*", as above)
                curd.Add("name", p.ControllerType?.FullName ?? "*");curd.Add("value", p.CURDFlag);
            }


            // The stored schema combines model identity, CURD rules, key names and all the lists
            // built above.
            var result = new JsonObject();
            result.Set("modelType", type.FullName);
            // GetSchemaInfo reads modelCode as the "name" it returns to the client.
            result.Set("modelCode", mytype.Code); 
            result.Set("curd", curd);
            // A missing id or key is stored as an empty string, never as null.
            result.Set("id",mytype.IdProperty == null ? "" : mytype.IdProperty.Name);
            result.Set("key", mytype.KeyProperty == null ? "" : mytype.KeyProperty.Name);
            // The arrays hold the same JsonObject instances that were filled in the loop.
            result.Set("fields", _fields.ToArray());
            result.Set("formFields", _formFields.ToArray());
            result.Set("gridColumns", _gridColumns.ToArray());
            result.Set("searchColumns", search);
            result.Set("sortColumns", sort);
            result.Set("functions", _functions.ToArray());

            // The schema is stored with no expiry, so it stays until it is removed or the cache is
            // cleared; later calls for the same model type reuse it instead of reflecting again.
            this.PutData(type.GUID.ToString(), result, DateTime.MaxValue);
        }

        #region 模式缓存操作定义

        public void PutData<TData>(string key, TData data, DateTime expireAt)
        {
            // Only JsonObject values are stored; data of any other type is ignored without notice.
            if (data is JsonObject)
            {
                // The base cache stores the value with the given absolute expiry time.
                base.PutData(key, data, expireAt);
            }
        }


        public void PutData<TData>(string key, TData data, TimeSpan timeSpan)
        {
            if (data is JsonObject)
            {
                // This overload applies the same JsonObject filter but passes a relative lifetime
                // to the base cache.
                base.PutData(key, data, timeSpan);
            }
        }

        /// <summary>
        /// The interface methods pass straight through to the base cache with this service's
        /// channel.
        /// </summary>
        void IModelSchemaCacheServcie.Add(string key, JsonObject value, DateTime expireAt)
        {
            // Adding through the interface goes through the filtered PutData, so the interface
            // also stores only JsonObject values.
            this.PutData(key, value, expireAt);
        }

        JsonObject IModelSchemaCacheServcie.Get(string key)
        {
            // The read uses the same key format the caller gives. For schemas built here, that is
            // the model type's GUID string.
            return GetData<JsonObject>(key);
        }

        bool IModelSchemaCacheServcie.ContainsKey(string key)
        {
            // GetSchema and GetSchemaInfo make this same check before building.
            return base.Contains(key);
        }

        void IModelSchemaCacheServcie.Remove(string key)
        {
            // After removal, the next GetSchema or GetSchemaInfo call for that type rebuilds the
            // schema through Initial.
            base.Remove(key);
        }

        void IModelSchemaCacheServcie.Clear()
        {
            // Clearing drops every cached schema. Each one is rebuilt on its next request.
            base.Clear();
        }
        
        #endregion 模式缓存操作定义

        /// <summary>
        /// 监控信息
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            // This service reports no monitor information.
            return null;
        }
    }
}

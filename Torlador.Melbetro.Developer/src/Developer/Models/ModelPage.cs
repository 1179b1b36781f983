using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.Developer.ModelAop;
namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// <c>开发者</c>数据模型类，公共功能模块支撑脚手架，不支持修改和删改。
    /// <para>基类 <see cref="DevModelBase"/>。</para> 
    /// <para>类名为表名dev_page_m去掉表名前缀"dev_ "，转换为大驼峰格式。</para>
    /// </summary>
    [Serializable]
    [Table("【控制台应用】快速生成一个Model页面（zen套件页面）", "dev_page_m", "id", NameObfuscateType.None)]
    [UsingModelAop(typeof(PageAopService))]
    [ModelPage("Model页面", "Torlador.zen.page.ListPage", typeof(DevopsController))]
    [CURD(ModelCURDFlag.All, typeof(DevopsController))]
    internal class ModelPage : DevModelBase, IModelPage
    {
        /// <summary>
        ///  <para>编号</para>
        ///</summary>
        [StringType("page_no", "页面编号", NotNull = true, Size = 10)]
        [Text("页面编号"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public string PageNO { get; set; }

        /// <summary>
        ///  <para>类名</para>
        ///</summary>
        [StringType("page_class", "类名称", NotNull = true, Size = 100)]
        [Text("类名称"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string PageClassName { get; set; }

        /// <summary>
        ///  <para>名称</para>
        ///</summary>
        [StringType("name", "名称", NotNull = true, Size = 50)]
        [Text("名称"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public string Name { get; set; }

        /// <summary>
        ///  <para>描述</para>
        ///</summary>
        [StringType("desc", "描述", NotNull = true, Size = 250)]
        [Text("描述"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView, Views.WinFormGrid)]
        public string Description { get; set; }

        /// <summary>
        ///  <para>要生成页面的Model原始类型的名称，含命名空间，如：“Identity.Config.Models.User”</para>
        ///  <para>默认值为当前自动绑定的Model的原始类型的名称。</para>
        ///</summary>
        [StringType("model_type", "对象模型类(ModelType)", NotNull = true, Size = 50)]
        [Text("对象模型类"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string ModelType { get; set; }

        /// <summary>
        ///  <para>模型不存在类型</para>
        ///</summary>
        [IntegerType("m_type_not_f", "模型不存在", NotNull = true, Size = 10)]
        [Text("模型不存在"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView, Views.WinFormGrid)]
        public bool ModelTypeNotFound { get; set; }

        /// <summary>
        ///  <para>基类(BaseType)</para>
        ///</summary>
        [StringType("base_type", "页面基类", NotNull = true, Size = 100)]
        [Text("页面基类"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string BaseClass { get; set; }

        /// <summary>
        ///  <para>是否模板</para>
        ///</summary>
        [IntegerType("is_tpl", "是模板", NotNull = true, Size = 10)]
        [Text("是模板"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public bool IsTemplate { get; set; }

        /// <summary>
        ///  <para>静态化</para>
        ///</summary>
        [IntegerType("static_en", "启用静态化", NotNull = true, Size = 10)]
        [Text("启用静态化"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView, Views.WinFormGrid)]
        public bool StaticEnabled { get; set; }

        /// <summary>
        ///  <para>控制器(CtrlType)</para>
        ///</summary>
        [StringType("ctrl_type", "页面Controller", NotNull = true, Size = 100)]
        [Text("页面Controller"), ViewField(Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string ControllerType { get; set; }

        /// <summary>
        ///  <para>是否为继承的授权数据</para>
        ///</summary>
        [IntegerType("inherited", "是继承授权", NotNull = true, Size = 10)]
        [Text("是继承授权"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public bool Inherited { get; set; }

        /// <summary>
        ///  <para>混淆类型(EntryTable.ContentEncryption=true时请求的A,默认为2简单混淆)</para>
        ///</summary>
        [StringType("obfuscate", "混淆算法", NotNull = true, Size = 20)]
        [Text("混淆算法"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public NameObfuscateType ObfuscateType { get; set; }

        /// <summary>
        ///  <para>可自动生成页面</para>
        ///</summary>
        [IntegerType("is_auto_coding", "可自动生成页面", NotNull = true, Size = 10)]
        [Text("可自动生成页面"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView, Views.WinFormGrid)]
        public bool AutoCodingEnabled { get; set; }

        /// <summary>
        ///  <para>可用</para>
        ///</summary>
        [IntegerType("enable", "可用", NotNull = true, Size = 10)]
        [Text("可用"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView, Views.WinFormGrid)]
        public bool Enable { get; set; }

        /// <summary>
        ///  <para>环境版本</para>
        ///</summary>
        [StringType("env", "适用环境", NotNull = true, Size = 10)]
        [Text("适用环境"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public EnvVersion Env { get; set; }
    }
}

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// <c>开发者</c>数据模型类，公共功能模块支撑脚手架，不支持修改和删改。
    /// <para>基类 <see cref="DevModelBase"/>。</para> 
    /// <para>类名为表名dev_com去掉表名前缀"dev_ "，转换为大驼峰格式。</para>
    /// </summary>
    [Serializable]
    [Table("服务端扩展组件", "dev_com", "id", "key", NameObfuscateType.None)]
    [CURD(ModelCURDFlag.All, typeof(DevopsController))]
    internal class ServerCom : DevModelBase
    {
        /// <summary>
        ///  <para>标题（名称）</para>
        ///</summary>
        [StringType("title", "标题", NotNull = true, Size = 256)]
        [Text("标题"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView, Views.WinFormGrid)]
        public string Title { get; set; }

        /// <summary>
        ///  <para>程序集名称(Namespace)</para>
        ///</summary>
        [StringType("name", "程序集名称", NotNull = true, Size = 256)]
        [Text("程序集名称"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView)]
        public string AssemblyName { get; set; }

        /// <summary>
        ///  <para>编码，如:"Torlador.MELBETRO.ResourceUsage" </para>
        ///</summary>
        [StringType("code", "编码", NotNull = true, Size = 256)]
        [Text("编码"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string Code { get; set; }

        /// <summary>
        ///  <para>类别(Func/Value/Page...)</para>
        ///</summary>
        [StringType("category", "分类", NotNull = true, Size = 256)]
        [Text("分类"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string Category { get; set; }

        /// <summary>
        ///  <para>组件版本，如 5.1.0.0 </para>
        ///</summary>
        [StringType("version", "版本", NotNull = true, Size = 256)]
        [Text("版本"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string Version { get; set; }

        /// <summary>
        ///  <para>开发者</para>
        ///</summary>
        [StringType("developer", "开发者", NotNull = true, Size = 256)]
        [Text("开发者"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string Developer { get; set; }

        /// <summary>
        ///  <para>版权</para>
        ///</summary>
        [StringType("copyright", "版权说明", NotNull = true, Size = 256)]
        [Text("版权说明"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid)]
        public string Copyright { get; set; }

        /// <summary>
        ///  <para>状态(0安装/1运行/2静止)</para>
        ///</summary>
        [IntegerType("status", "状态", NotNull = true, Size = 10)]
        [Text("状态"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView)]
        public int Status { get; set; }

        /// <summary>
        ///  <para>图标</para>
        ///</summary>
        [StringType("icon", "图标", NotNull = true, Size = 256)]
        [Text("图标"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormGrid)]
        public string Icon { get; set; }

        /// <summary>
        ///  <para>描述</para>
        ///</summary>
        [TextType("desc", "描述", NotNull = true, Size = 256, IsUnicode = false)]
        [Text("描述"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WpfGrid, Views.WinFormView)]
        public string Desc { get; set; }

        /// <summary>
        ///  <para>是系统组件</para>
        ///</summary>
        [IntegerType("is_sys", "系统组件", NotNull = true, Size = 10)]
        [Text("系统组件"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView)]
        public bool IsFramework { get; set; }

        /// <summary>
        ///  <para>否免费</para>
        ///</summary>
        [IntegerType("is_free", "是否免费", NotNull = true, Size = 10)]
        [Text("是否免费"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm, Views.WinFormView)]
        public int IsFree { get; set; }

        /// <summary>
        ///  <para>错误代码类型</para>
        ///</summary>
        [StringType("err_code_type", "错误代码类型", NotNull = true, Size = 256)]
        [Text("错误代码类型"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm)]
        public string ErrorCodeType { get; set; }

        /// <summary>
        ///  <para>错误代码起始号</para>
        ///</summary>
        [IntegerType("err_code_start", "错误代码起", NotNull = true, Size = 10)]
        [Text("错误代码起始号"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm)]
        public int ErrorCodeStart { get; set; }

        /// <summary>
        ///  <para>错误代码结束号</para>
        ///</summary>
        [IntegerType("err_code_end", "错误代码止", NotNull = true, Size = 10)]
        [Text("错误代码结束号"), ViewField(Views.PCList, Views.PCInsertForm, Views.PCUpdateForm, Views.PCViewForm, Views.PCDeleteForm, Views.WinList, Views.PhoneList, Views.PhoneInsertForm, Views.PhoneUpdateForm, Views.PhoneDeleteForm, Views.PhoneViewForm)]
        public int ErrorCodeEnd { get; set; }


    }
}

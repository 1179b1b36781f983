/*
 * Holds enumerations for admin config groups, form positions, gender, organisation origin, page
 * kinds and permission kinds. Most members carry zh-CN Text labels. GenderType uses Description
 * attributes instead, and OrgnizationFrom has no labels.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Admin.Core
{
    internal enum ConfigGroupType
    {
        [Text("通用配置", LangCode.zh_CN)]
        Common = 0,

        [Text("Redjs类名称", LangCode.zh_CN)]
        ClassName = 1,

        [Text("前端应用标识", LangCode.zh_CN)]
        UnionAppId = 2,
    }

    internal enum FormPositionType
    {
        [Text("居中", LangCode.zh_CN)]
        Center = 0,

        [Text("靠右", LangCode.zh_CN)]
        Right = 1,

        [Text("靠左", LangCode.zh_CN)]
        Left = 2,
    }

    /// <summary>
    /// With JsonStringEnumConverter, JSON writes member names, such as "Male" rather than 1, and
    /// reads names back.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Description("性別")]
    public enum GenderType
    {
        [Description("未设置")]
        None = 0,

        [Description("男")]
        Male = 1,

        [Description("女")]
        Female = 2,
    }

    public enum OrgnizationFrom
    {
        Inner = 0,
        Outer = 1,
    }

    public enum PageType
    {
        [Text("列表页", LangCode.zh_CN)]
        ListPage = 0,

        [Text("列表窗体", LangCode.zh_CN)]
        ListDialog = 1,

        [Text("表单页", LangCode.zh_CN)]
        FormPage = 2,

        [Text("表单窗体", LangCode.zh_CN)]
        FormDialog = 3,

        [Text("选择对话框", LangCode.zh_CN)]
        ChooseDialog = 4,

        [Text("通用页", LangCode.zh_CN)]
        Page = 5,

        [Text("通用窗体", LangCode.zh_CN)]
        Dialog = 6,
    }

    /// <summary>
    /// Separates permissions on server APIs from permissions on client pages and on buttons within
    /// those pages.
    /// </summary>
    public enum PermType
    {
        [Text("服务端API权限", LangCode.zh_CN)]
        Api = 0,

        [Text("客户端页面权限", LangCode.zh_CN)]
        Page = 1,

        [Text("客户端页面按钮权限", LangCode.zh_CN)]
        PageButton = 2,
    }
}

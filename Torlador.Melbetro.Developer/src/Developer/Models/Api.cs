/*
 * Api is a persisted description of one server-side API method. The Table attribute stores it in
 * table dev_api, and each property's StringType or IntegerType attribute gives its column name,
 * label, a number and, for strings, a length. The third number is not in declaration order:
 * Arguments (40) comes before MethodName (36) and DeclaringTypeName (38). The CURD attribute
 * grants only the Read flag and links the model to DevopsController. The class implements
 * IApiDescription. Nearly every member is a plain auto-property. FullName is derived from
 * ControllerTypeName and MethodName, and two explicit interface members turn stored strings into
 * JSON objects. For example, ControllerTypeName "Orders" and MethodName "Get" give FullName
 * "Orders.Get". If ControllerTypeName is null, interpolation yields ".Get". Several enum-typed
 * properties, such as AccessLevel, CheckPermission, CheckToken and CheckAuthorization, are
 * declared with StringType, while the bool flags use IntegerType.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.Developer.Core;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 内部API网关 |WEBAPI DESC|
    /// </summary>	
    [Serializable]
    [CURD(ModelCURDFlag.Read, typeof(Torlador.Melbetro.Developer.Controllers.DevopsController), false)]
    [Table("系统服务端API", "dev_api")]
    class Api : DevModelBase, IApiDescription
    {
        #region 属性

        /// <summary>
        /// 方法全名称
        /// </summary>
        [RedundanceProperty("FullName", "方法全名称", 22, 300)]
        [Text("方法全名称", LangCode.zh_CN)]
        public string FullName { get { return $"{ControllerTypeName}.{MethodName}"; } }

        /// <summary>
        /// API标识(如果不想被网关其他模块识别，请定义为空值)
        /// </summary>			
        [StringType("name", "API标识", 24, 50)]
        [Text("API标识", LangCode.zh_CN)]
        public string Name { get; set; }

        /// <summary>
        /// 内部网关标识
        /// </summary>
        [StringType("path", "内部网关标识", 26, 100)]
        [Text("内部网关标识", LangCode.zh_CN)]
        public string GatewayPath { get; set; }

        /// <summary>
        /// 模板路径
        /// </summary>
        [StringType("template", "模板路径", 28, 50)]
        [Text("模板路径", LangCode.zh_CN)]
        public string Template { get; set; }

        /// <summary>
        /// 是WebSocket接口
        /// </summary>
        [IntegerType("is_ws", "是WebSocket接口", 30)]
        [Text("是WebSocket接口", LangCode.zh_CN)]
        public bool IsWebSocket { get; set; }

        /// <summary>
        /// 获取路由顺序（默认0）
        /// </summary>
        [IntegerType("order", "获取路由顺序", 32)]
        [Text("获取路由顺序", LangCode.zh_CN)]
        public int Order { get; set; }

        /// <summary>
        /// Controlle类
        /// </summary>			
        [StringType("controller", "Controlle类", 34, 100)]
        [Text("Controlle类", LangCode.zh_CN)]
        public string ControllerTypeName { get; set; }

        /// <summary>
        /// 参数信息
        /// </summary>			
        [StringType("args", "参数信息", 40, 1000)]
        [Text("参数信息", LangCode.zh_CN)]
        public string Arguments { get; set; } = "";

        /// <summary>
        /// 方法名称
        /// </summary>
        [StringType("method_name", "方法名称", 36, 50)]
        [Text("方法名称", LangCode.zh_CN)]
        public string MethodName { get; set; }

        /// <summary>
        /// 所在类名称
        /// </summary>
        [StringType("type_name", "所在类名称", 38, 200)]
        [Text("所在类名称", LangCode.zh_CN)]
        public string DeclaringTypeName { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        [StringType("group", "分组", 42, 20)]
        [Text("分组", LangCode.zh_CN)]
        public string Group { get; set; }

        /// <summary>
        /// 请求地址路径
        /// </summary>
        [StringType("url", "请求地址路径", 44, 200)]
        [Text("请求地址路径", LangCode.zh_CN)]
        public string Url { get; set; }

        /// <summary>
        /// 请求方法(命令)
        /// </summary>
        [StringType("method", "请求方法", 46, 20)]
        [Text("请求方法", LangCode.zh_CN)]
        public string Method { get; set; }

        /// <summary>
        /// 返回内容类型
        /// </summary>
        [StringType("content_type", "Content-Type", 48, 20)]
        [Text("Content-Type", LangCode.zh_CN)]
        public string ContentType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringType("desc", "描述", 50, 100)]
        [Text("描述", LangCode.zh_CN)]
        public string Description { get; set; }

        /// <summary>
        /// 版本(如果为空值，所有版本均可用)
        /// </summary>
        [StringType("version", "版本", 52, 20)]
        [Text("版本", LangCode.zh_CN)]
        public string Version { get; set; }

        /// <summary>
        /// 访问级别
        /// </summary>
        [StringType("level", "访问级别", 54, 100)]
        [Text("访问级别", LangCode.zh_CN)]
        public ApiAccessLevel AccessLevel { get; set; }

        /// <summary>
        /// 需要权限
        /// </summary>
        [StringType("n_permission", "需要权限", 56, 20)]
        [Text("需要权限", LangCode.zh_CN)]
        public PermissionCheckType CheckPermission { get; set; }

        /// <summary>
        /// 是否验证Token
        /// </summary>
        [StringType("chk_session", "是否验证Token", 58, 20)]
        [Text("是否验证Token", LangCode.zh_CN)]
        public TokenCheckType CheckToken { get; set; }

        /// <summary>
        /// 启用日志
        /// </summary>			
        [IntegerType("log_enable", "启用日志", 60)]
        [Text("启用日志", LangCode.zh_CN)]
        public ApiLogStatus LogStatus { get; set; }

        /// <summary>
        /// 异步执行
        /// </summary>			
        [IntegerType("is_async", "异步执行", 62)]
        [Text("异步执行", LangCode.zh_CN)]
        public bool IsAsync { get; set; }

        /// <summary>
        /// 是否阻塞其他请求
        /// </summary>
        [IntegerType("is_block", "是否阻塞其他请求", 64)]
        [Text("是否阻塞其他请求", LangCode.zh_CN)]
        public bool IsBlock { get; set; }

        /// <summary>
        /// 阻塞提示
        /// </summary>
        [StringType("block_msg", "阻塞提示", 66, 100)]
        [Text("阻塞提示", LangCode.zh_CN)]
        public string BlockMsg { get; set; }

        /// <summary>
        /// Explicitly implements IApiDescription.RequestEncrypted, so interface callers see a
        /// JsonObject while the class itself exposes only the string. When the stored string is
        /// null or empty, the getter returns null and JsonHelper.FormatJsonString is never called.
        /// Otherwise the getter parses the string on every read, because nothing is kept in a
        /// field. A malformed string reaches the parser unchanged. Only the string property below
        /// has a column attribute (req_encrypted_f, length 200), so this member is not stored
        /// itself.
        /// </summary>
        JsonObject IApiDescription.RequestEncrypted { get => !string.IsNullOrEmpty(RequestEncrypted) ? JsonHelper.FormatJsonString(RequestEncrypted) : null; }

        /// <summary>
        /// 请求包含的加密字段
        /// </summary>			
        [StringType("req_encrypted_f", "请求包含的加密字段", 68, 200)]
        public string RequestEncrypted { get; set; }

        /// <summary>
        /// Mirrors RequestEncrypted for the response side. The getter returns null for a null or
        /// empty ResponeEncrypted; otherwise it returns the result of JsonHelper.FormatJsonString,
        /// recomputed on each read. The member name must keep the interface's spelling "Respone",
        /// or the explicit implementation no longer matches IApiDescription.
        /// </summary>
        JsonObject IApiDescription.ResponeEncrypted { get => !string.IsNullOrEmpty(ResponeEncrypted) ? JsonHelper.FormatJsonString(ResponeEncrypted) : null; }

        /// <summary>
        /// 返回包含的加密字段
        /// </summary>			
        [StringType("resp_encrypted_f", "返回包含的加密字段", 70, 200)]
        public string ResponeEncrypted { get; set; }

        /// <summary>
        /// 是否要求授权信息
        /// </summary>
        [StringType("auth", "是否要求授权信息", 72, 20)]
        [Text("是否要求授权信息", LangCode.zh_CN)]
        public AuthorizationCheckType CheckAuthorization { get; set; }

        /// <summary>
        /// 已弃置
        /// </summary>			
        [IntegerType("is_abandoned", "已弃置", 74)]
        [Text("已弃置", LangCode.zh_CN)]
        public int IsAbandoned { get; set; }

        #endregion
    }
}

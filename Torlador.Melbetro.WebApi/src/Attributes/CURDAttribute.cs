/*
 * Declares a class-level attribute, allowed several times on one class, that records which CURD
 * operations (ModelCURDFlag) to generate for a controller and the service name each operation maps
 * to. Service names start as fixed "admin.*" values. The first constructor replaces all eight with
 * names built from the controller's ControllerRouteAttribute template and the application's
 * SysCode. The second constructor takes every name explicitly and derives nothing.
 */
using System;
using System.Reflection;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Attributes
{
    /// <summary>
    /// 为控制器生成默认的元数据，需要相应配置支持
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CURDAttribute : Attribute
    {
        /// <summary>
        /// 处理方法是否继承自父类。
        /// </summary>
        public bool Inherited { get; private set; }

        /// <summary>
        /// 需要生成的Controller的CURD选项
        /// </summary>
        public ModelCURDFlag CURDFlag { get; private set; }

        /// <summary>
        /// 需要生成的Controller类型，实现方案借鉴了 RESTFul
        /// </summary>
        public Type ControllerType { get; private set; }

        /// <summary>
        /// 新增的服务名
        /// </summary>
        public string InsertService { get; set; } = "admin.Save";

        /// <summary>
        /// 更新的服务名
        /// </summary>
        public string UpdateService { get; set; } = "admin.Save";

        /// <summary>
        /// 查询一个的服务名
        /// </summary>
        public string FindService { get; set; } = "admin.GetObject";

        /// <summary>
        /// 查询多个的服务名
        /// </summary>
        public string ListService { get; set; } = "admin.GetList";

        /// <summary>
        /// 删除的服务名
        /// </summary>
        public string DeleteService { get; set; } = "admin.delete";

        /// <summary>
        /// 下载文件的服务名
        /// </summary>
        public string DownloadService { get; set; } = "admin.download";

        /// <summary>
        /// 上传文件的服务名
        /// </summary>
        public string UploadService { get; set; } = "admin.upload";

        /// <summary>
        /// 获取属性的服务名
        /// </summary>
        public string FieldService { get; set; } = "admin.GetField";


        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="flags">需要生成的CURD选项</param>
        /// <param name="controller">需生成的控制器类型</param>
        /// <param name="inherited">继承自父类</param>
        public CURDAttribute(ModelCURDFlag flags, Type controller = null, bool inherited = false)
        {
            CURDFlag       = flags;
            ControllerType = controller;
            Inherited      = inherited;

            // Without a controller type, or when it has no ControllerRouteAttribute or only an
            // empty template, the "admin.*" initializer values stay in place.
            if (controller != null)
            {
                var rta = controller.GetCustomAttribute<ControllerRouteAttribute>();
                if (rta != null && !string.IsNullOrEmpty(rta.Template))
                {
                    // Attribute constructors run when reflection reads the attribute, so
                    // WebApplication.Instance must already provide the system code at that point.
                    // Only the system code is lowercased here.
                    var sys   = WebApplication.Instance.SysCode.ToLower();
                    var cName = controller.Name;
                    // Strips a trailing "Controller", so "OrderController" becomes "Order". A name
                    // without that suffix is used unchanged.
                    cName     = cName.EndsWith("Controller") ? cName.Substring(0, cName.Length - "Controller".Length) : cName;
                    // The template is lowercased before substitution, so "[Controller]" still
                    // matches, but the inserted controller name keeps its own casing. Example:
                    // "api/[controller]/[action]" with Order gives "api/Order/", which is trimmed
                    // to "api/Order" and then becomes "api.Order".
                    var tmp = rta.Template.ToLower()
                                 .Replace("[controller]", cName)
                                 .Replace("[action]", "")
                                 .Trim('/')
                                 .Replace('/', '.');

                    // With system code "Shop" and the example above, both insert and update become
                    // "shop.api.Order.save". The other services follow the same
                    // "{sys}.{tmp}.{verb}" pattern.
                    InsertService   = $"{sys}.{tmp}.save";
                    UpdateService   = $"{sys}.{tmp}.save";
                    FindService     = $"{sys}.{tmp}.getObject";
                    ListService     = $"{sys}.{tmp}.getList";
                    DeleteService   = $"{sys}.{tmp}.delete";
                    DownloadService = $"{sys}.{tmp}.download";
                    UploadService   = $"{sys}.{tmp}.upload";
                    FieldService    = $"{sys}.{tmp}.getField";
                }
            }
        }

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="controller"></param>
        /// <param name="insertService"></param>
        /// <param name="updateService"></param>
        /// <param name="findService"></param>
        /// <param name="listService"></param>
        /// <param name="deleteService"></param>
        /// <param name="downloadService"></param>
        /// <param name="uploadService"></param>
        /// <param name="fieldService"></param>
        /// <param name="inherited"></param>
        public CURDAttribute(ModelCURDFlag flags, Type controller, string insertService, string updateService, string findService, string listService, string deleteService, string downloadService, string uploadService, string fieldService, bool inherited = false)
        {
            // Each value is assigned exactly as passed, so these names replace the defaults
            // completely and no route template is consulted.
            CURDFlag        = flags;
            ControllerType  = controller;
            InsertService   = insertService;
            UpdateService   = updateService;
            FindService     = findService;
            ListService     = listService;
            DeleteService   = deleteService;
            DownloadService = downloadService;
            UploadService   = uploadService;
            FieldService    = fieldService;
            Inherited       = inherited;
        }
    }
}

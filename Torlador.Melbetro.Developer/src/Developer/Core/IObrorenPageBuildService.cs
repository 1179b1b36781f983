using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Attributes;

namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// Builds page-definition scripts for a model type; each page kind has one overload taking a
    /// controller type name and one taking a CURD attribute, and the preview controller calls only
    /// the CURD overloads.
    /// </summary>
    interface IObrorenPageBuildService:IService
    {
        /// <summary>
        /// 定义列表页面
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>页面代码</returns>
        string DefineListPage(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema);
        /// <summary>
        /// 定义列表页面
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>页面代码</returns>
        string DefineListPage(string pageNo,string title,string fullName,string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);
        /// <summary>
        /// 定义列表对话框
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>对话框表单代码</returns>
        string DefineListDialog(string pageNo, string title, string fullName, string shortName, IMyType modelType, string controllerType, JsonObject schema);
        /// <summary>
        /// 定义列表对话框
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>对话框表单代码</returns>
        string DefineListDialog(string pageNo,string title, string fullName, string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);


        /// <summary>
        /// 定义录入表单
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>表单代码</returns>
        string DefineFormPage(string pageNo,string title, string fullName, string shortName, IMyType modelType,string controllerType, JsonObject schema);
        /// <summary>
        /// 定义录入表单
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>表单代码</returns>
        string DefineFormPage(string pageNo,string title, string fullName, string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);
        /// <summary>
        /// 定义对话框表单
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>对话框表单代码</returns>
        string DefineFormDialog(string pageNo,string title, string fullName, string shortName, IMyType modelType,string controllerType, JsonObject schema);
        /// <summary>
        /// 定义对话框表单
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>对话框表单代码</returns>
        string DefineFormDialog(string pageNo,string title, string fullName, string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);


        /// <summary>
        /// 定义文件夹视图页面
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>文件夹视图页面</returns>
        string DefineFolderViewPage(string pageNo,string title, string fullName, string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);
        /// <summary>
        /// 定义文件夹视图对话框
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>文件夹视图对话框</returns>
        string DefineFolderViewDialog(string pageNo,string title, string fullName, string shortName, IMyType modelType,CURDAttribute curd, JsonObject schema);


        /// <summary>
        /// 定义文件夹视图页面
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>文件夹视图页面</returns>
        string DefineFolderViewPage(string pageNo,string title, string fullName, string shortName, IMyType modelType,string controllerType, JsonObject schema);
        /// <summary>
        /// 定义文件夹视图对话框
        /// </summary>
        /// <param name="pageNo">页面编号</param>
        /// * @param {string} title 页面标题
        /// * @param {string} fullName 类型名称空间,可以不包含controller
        /// * @param {string} shortName 方法名，不包含空格
        /// <param name="modelType">类名称</param>
        /// <param name="schema">模型的架构描述</param>
        /// <returns>文件夹视图对话框</returns>
        string DefineFolderViewDialog(string pageNo,string title, string fullName, string shortName, IMyType modelType,string controllerType, JsonObject schema);



        /// <summary>
        /// Resolves a model type by name; a null result is how callers detect an unknown model.
        /// </summary>
        IMyType GetMyType(string modelType);
        JsonObject GetSchema(IMyType t, NameObfuscateType type);
    }
}

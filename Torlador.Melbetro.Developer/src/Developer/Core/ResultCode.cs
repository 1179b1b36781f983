using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Developer.Core
{

    /// <summary>
    /// 结果码
    /// </summary>
    enum ResultCode
    {
        /// <summary>
        /// 开始码
        /// </summary>
        Start = 0,

        /// <summary>
        /// 结束码
        /// </summary>
        End = 999,
       /// <summary>
       /// 客户端不存在
       /// </summary>
        [Text("客户端不存在", LangCode.zh_CN)]
        ClientNotEixsts = 1000,

        /// <summary>
        /// 启动时未设置ApplicationBuilder属性。
        /// </summary>
        [Text("启动时未设置ApplicationBuilder属性。", LangCode.zh_CN)]
        D101 = 101,

        /// <summary>
        /// 配置错误：类型【{0}】不存在。
        /// </summary>
        [Text("配置错误：类型【{0}】不存在。", LangCode.zh_CN)]
        D102 = 102,


        /// <summary>
        /// 配置错误：组件【{0}】不存在。
        /// </summary>
        [Text("配置错误：组件【{0}】不存在。", LangCode.zh_CN)]
        D103 = 103,

        /// <summary>
        /// 配置错误：Api接口【{0}】控制类不存在。
        /// </summary>
        [Text("配置错误：Api接口【{0}】控制类不存在。", LangCode.zh_CN)]
        D104 = 104,



        /// <summary>
        /// 配置错误：Api接口【{0}.{1}】不存在。
        /// </summary>
        [Text("配置错误：Api接口【{0}.{1}】不存在。", LangCode.zh_CN)]
        D105 = 105,


        /// <summary>
        /// 配置错误：未找到组件信息，请先执行同步。
        /// </summary>
        [Text("配置错误：未找到组件信息，请先执行同步。", LangCode.zh_CN)]
        D106 = 106,


        /// <summary>
        /// 配置错误：未找到Controller信息，请先执行同步。
        /// </summary>
        [Text("配置错误：未找到Controller信息，请先执行同步。", LangCode.zh_CN)]
        D107 = 107,

        /// <summary>
        /// 配置错误：未找到Controller页面信息，请先执行同步。
        /// </summary>
        [Text("配置错误：未找到Controller页面信息，请先执行同步。", LangCode.zh_CN)]
        D108 = 108,

        /// <summary>
        /// 配置错误：页面({0})不存在。
        /// </summary>
        [Text("配置错误：页面({0})不存在。", LangCode.zh_CN)]
        D109 = 109,


        /// <summary>
        /// 配置错误：类型【{0}】不存在。
        /// </summary>
        [Text("配置错误：类型【{0}】不存在。", LangCode.zh_CN)]
        W110 = 110,

        /// <summary>
        /// 对象不存在。
        /// </summary>
        [Text("对象不存在。", LangCode.zh_CN)]
        ObjectNotExists = 111,

        /// <summary>
        /// 操作被拒绝，没有操纵权限
        /// </summary>
        [Text("操作被拒绝，没有操纵权限", LangCode.zh_CN)]
        D200 = 200,


        #region 403 / 404 以下部分已弃用

        /// <summary>
        /// 获取对象发生异常：对象类型({0})
        /// </summary>
        [Text("获取对象发生异常：对象类型({0})\r\n错误信息：{1}", LangCode.zh_CN)]
        D206 = 206,

        /// <summary>
        /// 获取类型发生异常：类型({0})
        /// </summary>
        [Text("获取类型发生异常：类型({0})\r\n错误信息：{1}", LangCode.zh_CN)]
        D207 = 207,


        /// <summary>
        /// UI日志保存发生异常，请查看日志。
        /// </summary>
        [Text("UI日志保存发生异常，请查看日志。\r\n{0}", LangCode.zh_CN)]
        D208 = 208,

        /// <summary>
        /// UI日志枚举类型转化失败（值类型：{0}），原始值：{1}。
        /// </summary>
        [Text("UI日志枚举类型转化失败（值类型：{0}），原始值：{1}。\r\nURL：{2}", LangCode.zh_CN)]
        D209 = 209,

        /// <summary>
        /// 服务正在启动，请稍后再试。
        /// </summary>
        [Text("服务正在启动，请稍后再试。", LangCode.zh_CN)]
        D300 = 300,


        /// <summary>
        /// API处理失败：({0}) 
        /// </summary>
        [Text("API处理失败：({0}) ", LangCode.zh_CN)]
        D301 = 301,

        /// <summary>
        /// 参数{0}为空
        /// </summary>
        [Text("参数{0}为空", LangCode.zh_CN)]
        D302 = 302,


        /// <summary>
        /// 没有要修改的内容
        /// </summary>
        [Text("没有要修改的内容", LangCode.zh_CN)]
        D303 = 303,

        #endregion


        /// <summary>
        /// 配置错误|Controller属性RouteStateKey设置错误，必须是长度为32的字符串。(Controller:{0})
        /// </summary>
        [Text("配置错误|Controller属性RouteStateKey设置错误，必须是长度为32的字符串。(Controller:{0})", LangCode.zh_CN)]
        RouteStateKeyError = 400,



        /// <summary>
        ///  服务调用失败：服务（{0}）不存在，请先注入服务再使用。\r\n
        /// </summary>
        [Text("服务调用失败：服务（{0}）不存在，请先注入服务再使用。\r\n", LangCode.zh_CN)]
        D601 = 601,


        /// <summary>
        /// 未实现功能。
        /// </summary>
        [Text("未实现功能。\r\n{0}", LangCode.zh_CN)]
        D998 = 998,

        /// <summary>
        /// 无访问权限(KEY_INVALID)
        /// </summary>
        [Text("无访问权限(KEY_INVALID).", LangCode.zh_CN)]
        KEY_INVALID = 401,

        /// <summary>
        /// 模型保存测试失败
        /// </summary>
        [Text("模型保存测试失败：{0}", LangCode.zh_CN)]
        D901 = 901

    }
}

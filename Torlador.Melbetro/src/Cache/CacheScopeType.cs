/*
 * Names four levels of cache sharing, widening from one application on one host, to a user's
 * session, to one application across hosts, to different applications across hosts. Values 0 to 3
 * each carry a description and a zh_CN display text.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存分类
    /// </summary>
    [MyClass("缓存分类，定义缓存级别，可实现数据快速访问和不同级别的共享", MyClassAttribute.ClassType.Enum)]
    public enum CacheScopeType
    {
        /// <summary>
        /// 本地缓存：仅当前应用在当前主机内可用
        /// </summary>
        [System.ComponentModel.Description("本地缓存：仅当前应用在当前主机内可用")]
        [Text("本地缓存", LangCode.zh_CN)]
        Local = 0,
        /// <summary>
        /// 会话内：用户会话内可共享（可跨应用，跨主机），会话消失，缓存同步消失。
        /// </summary>
        [System.ComponentModel.Description("会话内：用户会话内可共享（可跨应用，跨主机），会话消失，缓存同步消失")]
        [Text("会话内缓存", LangCode.zh_CN)]
        SessionInner = 1,
        /// <summary>
        /// 应用内部：仅同一应用不同主机之间可共享
        /// </summary>
        [System.ComponentModel.Description("应用内部：仅同一应用不同主机之间可共享")]
        [Text("应用内部缓存", LangCode.zh_CN)]
        ApplicationInner = 2,
        /// <summary>
        /// 跨应用：可不同应用不同主机之间共享
        /// </summary>
        [System.ComponentModel.Description("跨应用：可不同应用不同主机之间共享")]
        [Text("跨应用缓存", LangCode.zh_CN)]
        CrossApplication =3,
        /// <summary>
        /// Shared is another name for value 3, so it equals CrossApplication, and a switch cannot
        /// list both as separate cases.
        /// </summary>
        Shared = CrossApplication,
    }
}

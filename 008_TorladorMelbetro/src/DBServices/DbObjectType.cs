using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库对象类型
    /// </summary>
    public enum DbObjectType
    {
        /// <summary>
        /// 存储表
        /// </summary>
        [Color("green")]
        [Text("存储表", LangCode.zh_cn)]
        Table,
        /// <summary>
        /// 内存表
        /// </summary>
        [Color("green")]
        [Text("内存表", LangCode.zh_cn)]
        Memory,
        /// <summary>
        /// 临时表
        /// </summary>
        [Color("green")]
        [Text("临时表", LangCode.zh_cn)]
        Temporary,
        /// <summary>
        /// 视图
        /// </summary>
        [Color("red")]
        [Text("视图", LangCode.zh_cn)]
        View
    }
}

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
        [Text("存储表", LangCode.zh_CN)]
        Table,
        /// <summary>
        /// 内存表
        /// </summary>
        [Color("green")]
        [Text("内存表", LangCode.zh_CN)]
        Memory,
        /// <summary>
        /// 临时表
        /// </summary>
        [Color("green")]
        [Text("临时表", LangCode.zh_CN)]
        Temporary,
        /// <summary>
        /// 视图
        /// </summary>
        [Color("red")]
        [Text("视图", LangCode.zh_CN)]
        View,
        /// <summary>
        /// 存储过程
        /// </summary>
        [Text("存储过程", LangCode.zh_CN)]
        Procedure,
        /// <summary>
        /// 函数
        /// </summary>
        [Text("函数", LangCode.zh_CN)]
        Function
    }
}

/*
 * Gets display text for enum members, either by generic value or by type and string code, and
 * copies scanned enum items into stored type names.
 */
using System;

namespace Torlador.Melbetro.Core
{
    public interface ILangService : IService
    {
        /// <summary>
        /// 读取类型名称
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <returns></returns>
        string GetEnumText<T>(T code, LangCode lang=LangCode.zh_CN,params object[] args)where T : struct;

        /// <summary>
        /// Overload for when the enum type is only known at run time; it takes the member as a
        /// string.
        /// </summary>
        string GetEnumText(Type enumType, string code, LangCode lang = LangCode.zh_CN, params object[] args);

        /// <summary>
        /// 将扫描出来的枚举项复制到类型名称中
        /// </summary>
        int SyncEnumItems();
    }
}

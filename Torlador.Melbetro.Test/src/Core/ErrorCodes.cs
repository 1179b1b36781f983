/*
 * Error codes with their logged message texts; TW8001 reports a component loaded twice.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Test.Core
{
    enum ErrorCodes
    {
        [Text("加载组件错误\r\n组件({0})已加载，请勿重复加载", LangCode.zh_TW)]
        TW8001 = 8001,
    }
}

/*
 * Declares one error code whose zh_CN message template takes a single argument.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Office;

internal enum ErrorCodes
{
    [TextAttribute("Excel创建失败|{0}。", LangCode.zh_CN)]
    S5003 = 5003,
}

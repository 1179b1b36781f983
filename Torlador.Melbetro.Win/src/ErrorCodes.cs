/*
 * Error codes for this assembly; the Description on Undefined is a format template with two
 * placeholders.
 */
using System.ComponentModel;

namespace Torlador.Melbetro.Win
{
    internal enum ErrorCodes
    {
        [Description("方法({0}),发生异常:{1}。")]
        Undefined = 0
    }
}

/*
 * Declares how a page was entered, each kind labelled by its Text attribute; values are explicit,
 * leaving a gap before 255.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ClientLogger.Models
{
    public enum NavigationTypes
    {
        [Text("普通进入")]
        TYPE_NAVIGATE = 0,

        [Text("刷新进入")]
        TYPE_RELOAD = 1,

        [Text("历史记录进入")]
        TYPE_BACK_FORWARD = 2,

        [Text("其他方式进入")]
        TYPE_UNDEFINED = 255
    }
}

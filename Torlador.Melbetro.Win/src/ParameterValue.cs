/*
 * Int codes for a multi-line message box. Close and error are -1, the other buttons run from 0 to
 * 9, and the info types run from 0 to 2.
 */
using System.Windows.Forms;

namespace Torlador.Melbetro.Win
{
    public enum MultiLineMessageBoxButton : int
    {
        BUTTON_CLOSE = -1,
        BUTTON_OK = 0,
        BUTTON_NO = 1,
        BUTTON_YES = 2,
        BUTTON_MODIFY = 3,
        BUTTON_IGNORE = 4,
        BUTTON_SAVE = 5,
        BUTTON_SAVEANDADD = 6,
        BUTTON_PRINT = 7,
        BUTTON_SAVEAS = 8,
        BUTTON_NONE = 9
    }
    public enum MultiLineMessageBoxInfoType : int
    {
        INFO_ERROR = -1,
        INFO_INFO = 0,
        INFO_WARN = 1,
        INFO_PRINT = 2
    }
}

using System.Windows.Forms;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// 文本消息盒子。
    /// </summary>
    public class MultiLineMessageBox
    {
        /// <summary>
        /// 弹出文本消息盒子。
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="text"></param>
        /// <param name="btns"></param>
        /// <returns></returns>
        public static MultiLineMessageBoxButton Show( MultiLineMessageBoxInfoType infoType, string caption, string text,params MultiLineMessageBoxButton[] buttons)
        {
            // Each call creates a new window, so buttons shown by one call never carry over to the
            // next.
            FormMessageBox frm = new FormMessageBox();
            return frm.ShowDialog(infoType,caption, text, buttons);
        }
    }
}

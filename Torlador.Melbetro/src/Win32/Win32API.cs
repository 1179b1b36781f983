namespace Torlador.Melbetro.Win32
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Win32API.
    /// </summary>
    public static class Win32API
    {
        #region Fields

        /// <summary>
        /// The widnows message ERASEBKGND.
        /// </summary>
        public const int WM_ERASEBKGND = 0x0014;

        /// <summary>
        /// The widnows message PAINT.
        /// </summary>
        public const int WM_PAINT = 0x000F;

        /// <summary>
        /// The widnows message NC_HITTEST.
        /// </summary>
        public const int WM_NC_HITTEST = 0x84;

        /// <summary>
        /// The widnows message NC_PAINT.
        /// </summary>
        public const int WM_NC_PAINT = 0x0085;

        /// <summary>
        /// The widnows message PRINTCLIENT.
        /// </summary>
        public const int WM_PRINTCLIENT = 0x0318;

        /// <summary>
        /// The widnows message SETCURSOR.
        /// </summary>
        public const int WM_SETCURSOR = 0x0020;

        /// <summary>
        /// The MENUITEM ByPosition.
        /// </summary>
        public const int MF_BYPosITION = 0x400;

        /// <summary>
        /// The MENUITEM ByCommand.
        /// </summary>
        public const int MF_BYCOMMAND = 0x400;

        /// <summary>
        /// The widnows message ACTIVATE.
        /// </summary>
        public const int WM_ACTIVATE = 0x0006;

        /// <summary>
        /// The widnows message SysCommand.
        /// </summary>
        public const int WM_SysCommand = 0x0112;

        /// <summary>
        /// The SC MOVE.
        /// </summary>
        public const int WM_MOVE = 0xF012;

        /// <summary>
        /// Message numbers are given in decimal: 770, 769 and 768 are 0x0302, 0x0301 and 0x0300.
        /// </summary>
        public const int WM_PASTE = 770;

      public const int WM_COPY = 769;

      public const int WM_CUT = 768;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Sends the message a.
        /// </summary>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="wMsg">The w MSG.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <returns>A int.</returns>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessageA(IntPtr hwnd, int wMsg, IntPtr wParam, int lParam);

        /// <summary>
        /// Gets the window dc.
        /// </summary>
        /// <param name="hWnd">The h wnd.</param>
        /// <returns>An IntPtr.</returns>
        [DllImport("user32", EntryPoint = "GetWindowDC")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        /// <summary>
        /// Releases the dc.
        /// </summary>
        /// <param name="hWnd">The h wnd.</param>
        /// <param name="hDC">The h DC.</param>
        /// <returns>A int.</returns>
        [DllImport("user32", EntryPoint = "ReleaseDC")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Gets the combo box info.
        /// </summary>
        /// <param name="hwndCombo">The hwnd combo.</param>
        /// <param name="info">The info.</param>
        /// <returns>A bool.</returns>
        [DllImport("user32", EntryPoint = "GetComboBoxInfo")]
        public static extern bool GetComboBoxInfo(IntPtr hwndCombo, ref ComboBoxInfo info);


        /// <summary>
        /// 获取系统菜单指针
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="bRevert">是否恢复为默认系统菜单</param>
        /// <returns>系统菜单句柄</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetSystemMenu(IntPtr hwnd, bool bRevert);

        /// <summary>
        /// 获取菜单的顶级菜单项数量
        /// </summary>
        /// <param name="hMenu">菜单句柄</param>
        /// <returns>菜单项数量</returns>
        [DllImport("user32.dll",SetLastError = true)]
        public static extern int GetMenuItemCount(IntPtr hMenu);

        /// <summary>
        /// 删除系统菜单上的项
        /// </summary>
        /// <param name="hMenu">菜单句柄</param>
        /// <param name="uPosition">要删除的菜单项唯一标识符或其位置，根据uFlags参数定义的值进行解释</param>
        /// <param name="uFlags">指示其项如何被删除.</param>
        /// <returns>非零表示成功</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int RemoveMenu(IntPtr hMenu, int uPosition, int uFlags);

        /// <summary>
        /// 向指定的窗口发送消息
        /// </summary>
        /// <param name="hWnd">信息发往的窗口的句柄。</param>
        /// <param name="wMsg">指定被发送的消息。</param>
        /// <param name="wParam">指定附加的消息指定信息。</param>
        /// <param name="lParam">指定附加的消息指定信息。</param>
        /// <returns>指定消息处理的结果，这取决于被发送的消息。</returns>
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// 从捕捉鼠标中释放鼠标 
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int ReleaseCapture();

        /// <summary>
        /// 禁用窗体控制按钮
        /// </summary>
        /// <param name="hWindow">操作句柄</param>
        public static void DisableFormSysMenuButton(IntPtr hWindow)
        {
            // Passing false returns the window's current system menu for editing rather than
            // resetting it.
            IntPtr hSysMenu = GetSystemMenu(hWindow, false);
            int MenuCounts = GetMenuItemCount(hSysMenu);
            // Removes the last two items by position, last one first, so the second index is not
            // shifted by the first removal. The results are ignored, and a menu with fewer than
            // two items leaves the calls with negative positions.
            RemoveMenu(hSysMenu, MenuCounts - 1, MF_BYPosITION);
            RemoveMenu(hSysMenu, MenuCounts - 2, MF_BYPosITION);
        }

        #endregion Methods
    }
}

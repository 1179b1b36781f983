using System.Windows.Forms;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// The tool bar of FormDataView: a menu strip whose buttons are added at run time
    /// (FormDataView.AddButton).
    /// </summary>
    public class DynamicMenuStrip : MenuStrip
    {
    }
}

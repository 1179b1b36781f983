/*
 * Mirrors the Win32 COMBOBOXINFO and RECT layouts; C# structs are laid out sequentially, so the
 * field order must stay as is.
 */
namespace Torlador.Melbetro.Win32;

public struct ComboBoxInfo
{
    public int cbSize;
    public RECT rcItem;
    public RECT rcButton;
    public int stateButton;
    public System.IntPtr hwndCombo;
    public System.IntPtr hwndEdit;
    public System.IntPtr hwndList;
}

public struct RECT
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

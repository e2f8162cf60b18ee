using System.Windows.Forms;

namespace SyteZa.Windows.Forms
{
    /// <summary>
    /// Pop-up menu control of the library. The client draws its own menus (AppMenu, PopupMenu), so
    /// only ColorTheme refers to this type, to give it the PopupMenu colours.
    /// </summary>
    public class CustomMenu : Control
    {
    }
}

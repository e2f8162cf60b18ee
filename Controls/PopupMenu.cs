using System;
using System.Collections.Generic;
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    /// <summary>
    /// Context menu of a list item or form: the same bottom button strip as the application menu.
    /// ShowMenu returns at once; the chosen command comes later through OnItemSelected, together
    /// with Tag (the object the menu is about).
    /// </summary>
    public class PopupMenu
    {
        private readonly AppMenu m_menu;

        public event Action<MenuCommands, object> OnItemSelected;

        public object Tag { get; set; }

        public PopupMenu(IEnumerable<MenuButtonInfo> items)
        {
            m_menu = new AppMenu(items);
            m_menu.OnItemSelected += MenuItemSelected;
        }

        public void ShowMenu()
        {
            m_menu.ShowMenu();
        }

        private void MenuItemSelected(MenuCommands command, ClientStatus clientStatus)
        {
            var handler = OnItemSelected;
            if (handler != null && command != MenuCommands.None)
                handler(command, Tag);
        }
    }
}

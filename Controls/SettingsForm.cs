using System.Collections.Generic;
using MiteVo.DRABETRO.DriverClient.Controls;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    /// <summary>
    /// Settings screens share one menu: a settings item, plus either orders, exchange and messages,
    /// or registration, or connect, depending on the connection state.
    /// </summary>
    public class SettingsForm : StackableForm
    {
        protected override IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            try
            {
                // обработка специального состояния, при котором подкл. к серверу 
                // установлено, но клиент не имеет регистрации
                var list = new List<MenuButtonInfo>()
                {
                    new MenuButtonInfo(){Image=Images.Options, Command = MenuCommands.GoToSettings, Text=Strings.StrSettingsInfo}
                };

                // проверим, что при подключении к серверу выбран пользователь
                // если код покинул предложенную область исполнения, вылетим в catch 
                // и выведем стандартное меню
                if (App.Instance.IsUserAuthenticated)
                    list.AddRange(new MenuButtonInfo[]{
                        new MenuButtonInfo(){
                            Command = MenuCommands.GoToOrders,
                            Text = Strings.StrOrders,
                            Image = Images.Orders
                        },
                        new MenuButtonInfo(){
                            Command = MenuCommands.GoToBourse,
                            Text = Strings.StrOrdersBourse,
                            Image = Images.Bourse
						},
                        new MenuButtonInfo(){
                            Command = MenuCommands.GoToMessages,
                            Text = Strings.StrMessages,
                            Image = Images.Messages
                        }
                    } );        
                else if (App.Instance.IsServerConnected)
                    list.Add(new MenuButtonInfo() { Image = Images.UserRegistration, Command = MenuCommands.GoToRegistration, Text = Strings.StrRegistration });
                else
                    list.Add(new MenuButtonInfo() { Image = Images.ConnectToServer, Command = MenuCommands.ConnectToServer, Text = Strings.StrConnect });

                return list;
            }catch(System.Exception ex)
            {
				ApplicationLog.LogException(ex);
            }
            // Reached only after an exception; the base yields no items, so the menu opens empty.
            return base.GetMenuItems();
        }
        protected override void OnMenuItemSelected(MenuCommands command, object clientStatus)
        {
            // при обработке команды настроек - закрываем форму
            // MessageBox показывается в родительском родителе
			switch(command) 
			{
				case MenuCommands.GoToSettings:
                    // The settings screen is popped before the base handler pushes a new settings
                    // form, so settings screens do not pile up on the stack.
                    App.Instance.FormStack.Pop(1);
                    break;
			}
			base.OnMenuItemSelected(command, clientStatus);
        }
        
    }
}

using System;
using System.Collections.Generic;
using MiteVo.DRABETRO.DriverClient.Controls;

namespace MiteVo.DRABETRO.DriverClient.Taximeter
{
    /// <summary>
    /// A taximeter screen (landscape or portrait) as PresenterTaximetr drives it: the presenter
    /// writes the display texts and listens to the buttons.
    /// </summary>
    public interface IViewTaximetr
    {
        event Func<IEnumerable<MenuButtonInfo>> GetMenu;
        event Action<MenuCommands, object> MenuItemSelected;
        event Action OkButtonClick;
        event Action ManualStart;
        event Action ManualStop;

        string TotalCost { set; }
        string CostKm { set; }
        string CostMin { set; }
        string MinOrderCost { set; }
        string TimeInWayMin { set; }
        string DistanceTraveledKm { set; }
        string CustomerWaitingMin { set; }
        string Speed { set; }
        string TransferText { set; }
        bool IsShowButtonOk { set; }
        MenuButton ButtonStatus { get; }

        /// <summary>
        /// Full name of the form's type, the key of the form in the FormStack.
        /// </summary>
        string FullNameType { get; }

        void UpdateManualStartButtons();
    }
}

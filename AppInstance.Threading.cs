using System;
using Mitevo.Common.Threading;

namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// The main thread that AsyncAction (Mitevo.Common.Threading) hands its results to: the user interface
    /// thread of the main window, as App.Invoke reaches it. Initialization registers it.
    /// </summary>
    public partial class AppInstance : IMainThreadHandler
    {
        public void InvokeInMainThread(Action action)
        {
            App.SafeInvoke(action);
        }
    }
}

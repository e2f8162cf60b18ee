/*
 * Delegate types for the driver client's events; only the progress and keyboard handlers pass a
 * sender, and the others hand over just the received values.
 */
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.DataStructures;

namespace MiteVo.DRABETRO.DriverClient
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// Text typed (and the voice recorded) on the keyboard form; empty text when cancelled.
    /// </summary>
    public delegate void KeyboardInputEventHandler(object sender, string text, byte[] voice);

    public delegate void ClientStatusChangedEventHandler(ClientStatus clientStatus);

    public delegate void DistrictsChangedEventHandler(District[] districts);

    public delegate void MessageReceivedEventHandler(MessageItem message);

    /// <summary>
    /// The driver's id and name arrive together in one call.
    /// </summary>
    public delegate void DriverIdReceivedEventHandler(int driverId, string driverName);

    public delegate void CarIdReceivedEventHandler(int carId);

    public delegate void PersonalInfoReceivedEventHandler(EmployeeInfo employeeInfo);
}

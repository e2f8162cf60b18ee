using System;

namespace SyteZa.WindowsMobile.GPS
{
    public class LocationChangedEventArgs : EventArgs
    {
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
    }
}

using System;

namespace SyteZa.DORLELIO.Common
{
    /// <summary>
    /// Id and display name of a driver, as the server lists them for a device.
    /// </summary>
    [Serializable]
    public class ShortNameInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}

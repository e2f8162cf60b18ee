using System;

namespace SyteZa.MiteVo.Tariffs2
{
    /// <summary>
    /// A fixed price the server quotes for a route (e.g. to a transfer point), with the kilometres
    /// and minutes it includes; a null limit is not included.
    /// </summary>
    [Serializable]
    public class TaximeterSpecialTravel
    {
        public decimal Cost { get; set; }

        public int? FreeKilometers { get; set; }

        public int? FreeMinutes { get; set; }
    }
}

using System;

namespace SyteZa.MiteVo.Tariffs2
{
    /// <summary>
    /// A surcharge the driver can tick on the taximeter: a flat sum in roubles, or a percentage of
    /// the meter total when Percentage is set.
    /// </summary>
    [Serializable]
    public class SpecialService
    {
        public string LocalName { get; set; }

        public decimal Value { get; set; }

        public bool Percentage { get; set; }

        public bool Checked { get; set; }
    }
}

using System;

using SyteZa.DORLELIO.Common;

namespace Mitevo.Drabetro.Tariffs2.Taximeter
{
    /// <summary>
    /// Snapshot of a running meter that BackupHelper serializes to a file for each order and
    /// restores into the model.
    /// </summary>
    [Serializable]
    public class BackupTaximeter
    {
        public decimal TotalCost { get; private set; }
        public TaximeterStatus TaximeterStatus { get; private set; }
        public LatLong LastPosition { get; private set; }
        public decimal MinutesWaiting { get; private set; }
        public decimal MinutesInWay { get; private set; }
        public decimal DistanceTraveled { get; private set; }

        public RawTariffParameter MinimalCostTravel { get; private set; }
        public RawTariffParameter CostWaiting { get; private set; }

        /// <summary>
        /// The parameterless constructor is there for the deserializer used by BackupHelper.Load.
        /// </summary>
        private BackupTaximeter()
        {
            
        }

        internal BackupTaximeter(TaximeterModel model)
        {
            this.TotalCost = model.TotalCost;
            this.TaximeterStatus = model.TaximeterStatus;
            this.LastPosition = model.LastPosition;
            this.MinutesWaiting = model.MinutesWaiting;
            this.MinutesInWay = model.MinutesInWay;
            this.DistanceTraveled = model.DistanceTraveled;
            // Only the raw tariff parameters are kept; BackupHelper.FillModel rebuilds the service
            // objects from them.
            this.MinimalCostTravel = model.MinimalCostTravel == null ? null : model.MinimalCostTravel.TariffParameter;
            this.CostWaiting = model.CostWaiting == null ? null : model.CostWaiting.TariffParameter;
        }
    }
}

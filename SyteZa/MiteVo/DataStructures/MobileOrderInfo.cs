/*
 * Carries order data for a mobile client. Only OrderCost, CustomerPhone, BasicTariffId,
 * OrderTravelType and CostType have public setters; the other values can be assigned only inside
 * this class.
 */
using System;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Enums;
namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// It contains a some order info for passing to mobile clients.
    /// </summary>
    public class MobileOrderInfo
    {
        public MobileOrderInfo()
        {
        }

        public int OrderId { get; private set; }

        public string OfferOrderMessage { get; private set; }

        public DateTime StartTime { get; private set; }

        public double OrderCost { get; set; }

        public bool IsCashlessOrder { get; private set; }
        
        public OrderType Type { get; private set; }

        public LatLong[] Route { get; private set; }

        public string CustomerPhone { get; set; }

        public int BasicTariffId { get; set; }

        public OrderTravelType OrderTravelType { get; set; }

        /// <summary>
        /// False when Route is null or holds no points, so callers can check it before reading
        /// Route[0].
        /// </summary>
        public bool HasRoute
        {
            get { return Route != null && Route.Length > 0; }
        }

        public bool IsFixedCost { get; private set; }

        public ReasonChangeCost CostType { get; set; }
    }
}

/*
 * Pairs an offered order with the external system it came from; the values are set once through
 * the four-argument constructor.
 */
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.DataStructures
{
    public class OfferExternalOrder
    {
        /// <summary>
        /// Leaves ExternalSystem at 0, which names no member because WebMoney starts at 1.
        /// </summary>
        public OfferExternalOrder()
        {
            
        }
        public OfferExternalOrder(int orderId, string offerOrderMessage, OrderType type, ExternalSystem externalSystem)
        {
            OrderId = orderId;
            OfferOrderMessage = offerOrderMessage;
            Type = type;
            ExternalSystem = externalSystem;
        }

        public int OrderId { get; private set; }

        public string OfferOrderMessage { get; private set; }

        public OrderType Type { get; private set; }

        public ExternalSystem ExternalSystem { get; private set;}
    }
}

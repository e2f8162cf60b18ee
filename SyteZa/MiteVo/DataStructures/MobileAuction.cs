/*
 * Holds one auction for an order as it is passed to a mobile client. Values are set once through
 * the full constructor, and every setter is private, so outside code can read the values but not
 * change them.
 */
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.DataStructures
{
    public class MobileAuction
    {
        /// <summary>
        /// Arguments are matched by position, and address, description, properties, startTime,
        /// route and owner are all strings, so swapping two of them still compiles. StartTime is a
        /// string here, not a DateTime.
        /// </summary>
        public MobileAuction(int orderId, int auctionId, string address, string description, string properties, string startTime, int duration, string route, double cost, double offeredValue, bool wasOfferFromDriver, bool takingPart, OrderType type, int secondsToFinish, string owner, AuctionType auctionType)
        {
            OrderId = orderId;
            AuctionId = auctionId;
            Address = address;
            Description = description;
            Properties = properties;
            StartTime = startTime;
            Duration = duration;
            Route = route;
            Cost = cost;
            OfferedValue = offeredValue;
            WasOfferFromDriver = wasOfferFromDriver;
            TakingPart = takingPart;
            Type = type;
            SecondsToFinish = secondsToFinish;
            Owner = owner;
            AuctionType = auctionType;
        }

        /// <summary>
        /// Leaves strings null, numbers zero and flags false. Type is OrderType.Unknown and
        /// AuctionType is BiddingUp, because both enums map 0 to those members.
        /// </summary>
        public MobileAuction()
        {
        }

        public int OrderId { get; private set; }

        public int AuctionId { get; private set; }

        public string Address { get; private set; }

        public string Description { get; private set; }

        public string Properties { get; private set; }

        public string StartTime { get; private set; }

        public int Duration { get; private set; }

        public string Route { get; private set; }

        public double Cost { get; private set; }

        public double OfferedValue { get; private set; }

        public bool WasOfferFromDriver { get; private set; }

        public bool TakingPart { get; private set; }

        public OrderType Type { get; private set; }

        public int SecondsToFinish { get; private set; }

        public string Owner { get; private set; }

        public AuctionType AuctionType { get; private set; }
    }
}

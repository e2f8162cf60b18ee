/*
 * Gives fixed integer ids to order and warning outcomes, numbered without gaps from 0 to 19, with
 * NullId (-1) lying outside that range.
 */
namespace SyteZa.MiteVo.Consts
{
    public static class DorlelioStringId
    {
        /// <summary>
        /// Any id below 0 or above 19 matches no named constant here, and -1 is the only negative
        /// one.
        /// </summary>
        public const int NullId = -1;
        public const int OrderAccepted = 0;
        public const int NoFreeCars = 1;
        public const int OrderOnServer = 2;
        public const int OrderIsNotOnServer = 3;
        public const int OrderIsYours = 4;
        public const int OrderIsNotYours = 5;
        public const int NoSuchOrder = 6;
        public const int WarningAlarm = 7;
        public const int OrderDone = 8;
        public const int OrderFail = 9;
        public const int WarningBreakdown = 10;
        public const int OrderCancelledOk = 11;
        public const int OrderCancelledFail = 12;
        public const int OrderCancelled = 13;
        public const int OrderIsNotExist = 14;
        public const int OrderRefusedOk = 15;
        public const int OrderRefusedFail = 16;
        public const int OrderExecutedOk = 17;
        public const int OrderExecutedFail = 18;
        public const int PreOrderGetResult = 19;		
    }
}

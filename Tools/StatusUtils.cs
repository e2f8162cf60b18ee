/*
 * Turns a client status into localized display text. Several statuses share one text.
 * FreeExecutingOrder depends on whether an order is being executed, and any status not listed
 * falls back to the unknown-status text.
 */
using SyteZa.DORLELIO.Common;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    public static class StatusUtils
    {
        public static string GetStatusText(ClientStatus status, bool executingOrder)
        {
            switch (status)
            {
                case ClientStatus.Busy:
                case ClientStatus.Unavailable:
                    return Strings.StrStatusBusy;
                case ClientStatus.Busy_driverAlarm:
                case ClientStatus.Alarm:
                    return Strings.StrStatusAlarm;
                case ClientStatus.Busy_driverBreak:
                case ClientStatus.DriverBrokeDown:
                    return Strings.StrStatusBreak;
                case ClientStatus.Free:
                case ClientStatus.FreeButGetOrder:
                    return Strings.StrStatusFree;
                case ClientStatus.FreeExecutingOrder:
                    // FreeExecutingOrder with true gives the successful-execution text; with false
                    // it reads as plain free.
                    return executingOrder ? Strings.StrStatusSuccessExecution : Strings.StrStatusFree;
                case ClientStatus.InCustomerWay:
                case ClientStatus.InWayToPoint:
                    return Strings.StrStatusInWay;
                case ClientStatus.InWork1:
                case ClientStatus.InWayToClient:
                    return Strings.StrStatusWorking;
                case ClientStatus.StopPlace:
                    return Strings.StrStatusNearCustomer;
                case ClientStatus.InCustomerPlace:
                case ClientStatus.WaitingClient:
                    return Strings.StrStatusWaitingCustomer;
                // Covers every status not named above.
                default:
                    return Strings.StrStatusUnknown;
            }
        }
    }
}

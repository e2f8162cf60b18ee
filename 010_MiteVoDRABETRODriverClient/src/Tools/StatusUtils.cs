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
                    return Strings.StrStatusBusy;
                case ClientStatus.Busy_driverAlarm:
                    return Strings.StrStatusAlarm;
                case ClientStatus.Busy_driverBreak:
                    return Strings.StrStatusBreak;
                case ClientStatus.FreeExecutingOrder:
                    return executingOrder ? Strings.StrStatusSuccessExecution : Strings.StrStatusFree;
                case ClientStatus.InCustomerWay:
                    return Strings.StrStatusInWay;
                case ClientStatus.InWork1:
                    return Strings.StrStatusWorking;
                case ClientStatus.StopPlace:
                    return Strings.StrStatusNearCustomer;
                case ClientStatus.InCustomerPlace:
                    return Strings.StrStatusWaitingCustomer;
                default:
                    return Strings.StrStatusUnknown;
            }
        }
    }
}

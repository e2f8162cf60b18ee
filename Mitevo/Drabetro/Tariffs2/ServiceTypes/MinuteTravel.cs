namespace Mitevo.Drabetro.Tariffs2.ServiceTypes
{
    /// <summary>
    /// Main cost measured per minute; all pricing comes from MainCostBase.
    /// </summary>
    public class MinuteTravel : MainCostBase
    {
        public override ParameterMeasure ParameterMeasure
        {
            get { return ParameterMeasure.Minutes; }
        }

        private MinuteTravel()
        {
        }

        public MinuteTravel(RawTariffParameter parameter)
            : base(parameter)
        {
        }
    }
}

namespace Mitevo.Drabetro.Tariffs2
{
    // Where the tariff editor and the server give one value two names, both names are members with
    // that value. Enum.ToString picks one of the equal names by its place in the sorted list, so in
    // each group the server's name (the one GetTariffParameters reads) stands where it is picked:
    // GetStringRecordTariff then writes the text back as it was read (checked by TariffTests).

    /// <summary>
    /// Kind of a tariff line, worked out from its group and measure by RawTariffParameter.
    /// </summary>
    public enum ServiceType
    {
        Unknown,
        MinimalCostTravel,
        MinimalCostRent,
        MinuteTravel,
        TravelDistance,
        OneTimeCost,
        HourTravel,
        MinuteWaiting,
        RoundCost,
        RoundHours,
        RateAllowance,
        ReturnTravelDiscount
    }

    /// <summary>
    /// Pricing type, the first field of a tariff record. PriceSettings is the minimal fare the
    /// server prices for a special travel.
    /// </summary>
    public enum GroupServiceType
    {
        Default = 0, Travel = 0, MainCost = 0, TravelDistance = 0, Filter = 0,
        MinimalCostTravel = 1, MinimalCost = 1,
        MinimalCostRent = 2,
        Waiting = 3,
        Value = 4, RoundCost = 4, RoundingHours = 4,
        RateAllowance = 5,
        PriceSettings = 6
    }

    /// <summary>
    /// Unit of a tariff line, the third field of a tariff record.
    /// </summary>
    public enum ParameterMeasure
    {
        Number = 0, Undefined = 0, Currency = 0, Rouble = 0, None = 0,
        Minutes = 1, Min = 1,
        TravelDistance = 2, Distance = 2, Km = 2,
        Time = 3, Hour = 3, Hours = 3, RoundHours = 3,
        OneTimeCost = 4, Cost = 4,
        Allowance = 5, Rate = 5,
        ReturnTravelDiscount = 6,
        Second = 7
    }

    /// <summary>
    /// Where the driver is against a district: in it, within 200 m of its border, or outside it.
    /// </summary>
    public enum ConditionsUseGeozone
    {
        Contains = 0, In = 0,
        NotContains = 1, Out = 1,
        Border = 2, OnBorder = 2, CloseToBorderBy200 = 2
    }

    /// <summary>
    /// Direction of a trip against a transfer point: into it (In, End) or out of it (Out, Start).
    /// </summary>
    public enum ConditionsUseGeoPoint
    {
        End = 0, In = 0,
        Out = 1, Start = 1
    }
}

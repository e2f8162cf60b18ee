namespace SyteZa.MiteVo.Enums
{
    /// <summary>
    /// Kind of a trip; a preliminary (booked ahead) trip is priced by the rent tariff.
    /// </summary>
    public enum OrderTravelType : int
    {
        Unknown = 0,
        Predvariatelniy
    }
}

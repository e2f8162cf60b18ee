namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Numeric range with From and To bounds.
    /// </summary>
    public interface IDigitRangeParameter
    {
        int From { get; set; }
        int To { get; set; }
    }
}

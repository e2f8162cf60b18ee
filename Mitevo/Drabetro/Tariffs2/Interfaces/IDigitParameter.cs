namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Single integer value parameter.
    /// </summary>
    public interface IDigitParameter
    {
        int Value { get; set; }
    }
}

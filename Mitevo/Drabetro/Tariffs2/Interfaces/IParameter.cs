namespace Mitevo.Drabetro.Tariffs2.Interfaces
{
    /// <summary>
    /// Tariff condition or value that can be switched off and checked against another parameter of
    /// the same kind.
    /// </summary>
    public interface IParameter
    {
        bool FindConflict(IParameter parameter);
        bool IsEnabled { get; set; }
        /// <summary>
        /// Text used for the condition in ParameterConditions.
        /// </summary>
        string ToString();
        bool IsCondition { get; }
    }
}

namespace SyteZa.MiteVo.Addresses
{
    /// <summary>
    /// Whether an address carries exact coordinates.
    /// </summary>
    public enum AddressPrecision : int
    {
        WithoutCoordinates = 0,
        Exact
    }
}

namespace MiteVo.DRABETRO.DriverClient.Properties
{
    /// <summary>
    /// The texts of the bourse rows, taken from the string table in the current language.
    /// </summary>
    public static class Resources
    {
        public static string StrOrder { get { return Strings.StrOrder; } }
        public static string StrOrderCost { get { return Strings.StrOrderCost; } }
        public static string StrOrderRoute { get { return Strings.StrOrderRoute; } }
        public static string StrOrderStartDate { get { return Strings.StrOrderStartDate; } }
        public static string StrOrderAddress { get { return Strings.StrOrderAddress; } }
        public static string StrInformation { get { return Strings.StrInformation; } }
        public static string StrAuction { get { return Strings.StrAuction; } }
    }
}

namespace SyteZa.MiteVo.Enums
{
    /// <summary>
    /// Kind of a phone number; an Int32 or its name on the wire. The settings form shows each
    /// member through the text key "str" + name.
    /// </summary>
    public enum PhoneType : int
    {
        Home = 0,
        Work,
        MobileWork,
        MobilePersonal,
        Fax
    }
}

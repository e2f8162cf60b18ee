using System;

namespace SyteZa.MiteVo.Enums
{
    /// <summary>
    /// Roles of a server user; combined as flags.
    /// </summary>
    [Flags]
    public enum UserRoleType : int
    {
        EMPLOYEE = 1
    }
}

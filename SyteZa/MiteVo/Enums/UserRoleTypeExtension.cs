namespace SyteZa.MiteVo.Enums
{
    public static class UserRoleTypeExtension
    {
        public static bool IsInRole(this UserRoleType currentUserRole, UserRoleType roleType)
        {
            // Every flag in roleType must be set; checking against a zero role always returns
            // true.
            return (currentUserRole & roleType) == roleType;
        }
    }
}

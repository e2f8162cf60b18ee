using System;
using SyteZa.MiteVo.Enums;

namespace SyteZa.MiteVo.DataStructures
{
    /// <summary>
    /// One role of an employee on the server, within a group, and whether it is allowed.
    /// </summary>
    [Serializable]
    public class ServerRole
    {
        public UserRoleType Role { get; set; }

        public bool RoleAllowed { get; set; }

        public int GroupId { get; set; }
    }

    /// <summary>
    /// Data that belongs to one role of an employee.
    /// </summary>
    public interface IRoleInfo
    {
    }
}

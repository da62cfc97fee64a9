/*
 * Membership entities: system users, their tokens, roles and functions. UserRole links users to
 * roles and RoleFunction links roles to functions. The ids of users, roles, functions and tokens
 * are strings.
 */
using System;

namespace NordeFen.UnattendedWeighing.Entities.Membership
{
    public class SystemUser
    {
        public string Id { get; set; }
        public string LoginName { get; set; }
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
        public string Salt { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool IsEnabled { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class UserToken
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// The token's expiry; UserId ties the token to its SystemUser.
        /// </summary>
        public DateTime ExpireTime { get; set; }
    }

    public class Role
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A many-to-many link: a user with several roles has one row per role.
    /// </summary>
    public class UserRole
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }

    public class Function
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Functions form a tree through ParentId; IsMenu marks the menu items and Sort orders
        /// them.
        /// </summary>
        public string ParentId { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int Sort { get; set; }
        public bool IsMenu { get; set; }
        public string Remark { get; set; }
    }

    public class RoleFunction
    {
        public int Id { get; set; }
        public string RoleId { get; set; }
        public string FunctionId { get; set; }
    }
}

/*
 * Request objects for login and token handling, system users, roles, role functions, functions and
 * dictionary entries. Each Update* type inherits its Add* type and adds a string Id. The
 * dictionary pair stands apart: DictionaryEditCommand has an int Id and no DictType.
 * DictionaryLogic.Update therefore takes an item's type from the stored row, so an edit cannot
 * move an item to another type.
 */
using System.Collections.Generic;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    public class LoginCommand
    {
        public string LoginName { get; set; }
        public string Password { get; set; }
    }

    public class LogoutCommand
    {
        public string Token { get; set; }
    }

    public class VerificationCommand
    {
        public string Token { get; set; }
    }

    public class AddSystemUserCommand
    {
        public string LoginName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// A request that omits IsEnabled yields an enabled user.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public string Remark { get; set; }
        /// <summary>
        /// Role Ids are strings here, and the list may be null or empty because nothing in the type
        /// prevents it.
        /// </summary>
        public List<string> RoleIds { get; set; }
    }

    public class UpdateSystemUserCommand : AddSystemUserCommand
    {
        public string Id { get; set; }
    }

    public class UpdatePasswordCommand
    {
        public string UserId { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class AddRoleCommand
    {
        public string Name { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateRoleCommand : AddRoleCommand
    {
        public string Id { get; set; }
    }

    public class PowerFunctionCommand
    {
        public string RoleId { get; set; }
        public List<string> FunctionIds { get; set; }
    }

    public class AddFunctionCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string ParentId { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int Sort { get; set; }
        /// <summary>
        /// IsMenu defaults to true, so an omitted value reads as true.
        /// </summary>
        public bool IsMenu { get; set; } = true;
        public string Remark { get; set; }
    }

    public class UpdateFunctionCommand : AddFunctionCommand
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// A dictionary type with its first item (new type), or an item of an existing type.
    /// </summary>
    public class DictionaryAddCommand
    {
        /// <summary>
        /// AddNewType needs DictType and TypeName to be non-blank and DictType to be new, and it
        /// stores TypeRemark on the type row. AddDictionary needs DictType to exist already and
        /// ignores TypeName and TypeRemark. Both need a non-blank Code and Name, and a Code not yet
        /// used within that DictType.
        /// </summary>
        public string DictType { get; set; }
        public string TypeName { get; set; }
        public string TypeRemark { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Sort { get; set; }
        public string Remark { get; set; }
    }

    public class DictionaryEditCommand
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Sort { get; set; }
        public string Remark { get; set; }
    }
}

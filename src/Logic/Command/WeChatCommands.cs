/*
 * Request objects for WeChat users: mini-program registration, editing, the blacklist flag, the
 * companies a user may act for, web account settings, and enterprise WeChat users with their
 * departments. The file also holds the shapes of the phone number and user information that the
 * mini program decrypts. EnterpriseWeChatLogic reads EnterpriseWeChatEditCommand and
 * EditEnterpriseDepartmentCommand. The other types carry data only.
 */
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Logic.Command.Weixin
{
    public class WeixinRegisterCommand
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public WeChatUserType UserType { get; set; }
        public string NickName { get; set; }
        public string AvatarUrl { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    public class UpdateWeChatUserCommand
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public WeChatUserType UserType { get; set; }
        public string WorkUserId { get; set; }
    }

    public class WeChatUserUpdateInBlackListCommand
    {
        public int Id { get; set; }
        public bool IsInBlackList { get; set; }
    }

    /// <summary>The companies a WeChat user may act for.</summary>
    public class UpdateWeChatCommand
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds the whole list of company Ids. The type does not check it for null, emptiness or
        /// repeated Ids.
        /// </summary>
        public List<int> CompanyIds { get; set; }
    }

    public class AddWebAccountConfigCommand
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string Remark { get; set; }
    }

    public class EditWebAccountConfigCommand : AddWebAccountConfigCommand { public int Id { get; set; } }

    /// <summary>
    /// An enterprise WeChat user to add (Id -1) or update.
    /// </summary>
    public class EnterpriseWeChatEditCommand
    {
        /// <summary>
        /// On update this Id picks the stored row, which must exist. On add it serves only to
        /// exclude a row from the UserId uniqueness check, so an Id that no row has lets every
        /// existing UserId count as taken.
        /// </summary>
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string DeptNo { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// The ERP department numbers an enterprise WeChat user (Id) may see.
    /// </summary>
    public class EditEnterpriseDepartmentCommand
    {
        public int Id { get; set; }
        /// <summary>
        /// Starts as an empty list, so a request sent without List reads as empty rather than null.
        /// CreatePermissions reads only Id from this command.
        /// </summary>
        public List<string> List { get; set; } = new List<string>();
    }
}

namespace NordeFen.UnattendedWeighing.Logic.DTO.Weixin.WeixinOpen
{
    /// <summary>The mini program's decrypted phone number.</summary>
    public class WeixinOpenPhoneNumber
    {
        public string PhoneNumber { get; set; }
        public string PurePhoneNumber { get; set; }
        public string CountryCode { get; set; }
    }

    /// <summary>The mini program's decrypted user information.</summary>
    public class WeixinOpenUserInfo
    {
        public string OpenId { get; set; }
        public string UnionId { get; set; }
        public string NickName { get; set; }
        public int Gender { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string AvatarUrl { get; set; }
    }
}

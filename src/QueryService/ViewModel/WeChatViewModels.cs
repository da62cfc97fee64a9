/*
 * Declares the WeChat user shapes: the enterprise WeChat sign-in result, WeChat users and their
 * company permissions, web account settings, and the department tree with a string list for
 * enterprise WeChat power settings.
 */
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.EnterpriseWeChat;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.WeChat;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin
{
    /// <summary>An enterprise WeChat user: the id its code gave and, when one is bound to it, the WeChat user.</summary>
    public class WeixinAuthViewModel
    {
        public string WorkUserId { get; set; }
        /// <summary>
        /// Stays false on the fallback model that WeixinWorkQueryService builds from WorkUserId
        /// alone. Its query selects the literal true for a bound user.
        /// </summary>
        public bool IsRegisted { get; set; }
        public int? WeChatUserId { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Nullable here because an enterprise WeChat user with no bound WeChat user has no type to
        /// carry. WeChatViewModel holds a non-nullable one.
        /// </summary>
        public WeChatUserType? UserType { get; set; }
        public bool IsInBlackList { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class WeChatUserViewModel : WeChatUser { }

    public class WeChatUserPaginationViewModel : PagedCollection<WeChatUserViewModel> { }

    public class WeChatUserDropDownViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
    }

    /// <summary>A WeChat user with the names of the companies they may act for.</summary>
    public class WeChatViewModel : WeChatUserDropDownViewModel
    {
        public WeChatUserType UserType { get; set; }
        /// <summary>
        /// Filled by WeChatPermissionsQueryService from a group_concat of company names in name
        /// order. It is one comma-separated string, and null for a user with no permission rows.
        /// </summary>
        public string CompanyNames { get; set; }
    }

    public class WeChatPaginationViewModel : PagedCollection<WeChatViewModel> { }

    public class WeChatPermissionsViewModel : WeChatViewModel
    {
        /// <summary>
        /// Set by a second query in GetWeChatById, ordered by company Id. It stays null when no
        /// user row came back.
        /// </summary>
        public List<int> CompanyIds { get; set; }
    }

    public class WebAccountConfigPageViewModel : WebAccountConfig { }

    public class WebAccountConfigPaginationViewModel : PagedCollection<WebAccountConfigPageViewModel> { }

    /// <summary>
    /// A node of the department tree (the names the page's tree control reads).
    /// </summary>
    public class TreeViewModel
    {
        public bool expanded { get; set; }
        public bool folder { get; set; }
        public string key { get; set; }
        public string title { get; set; }
        public bool selected { get; set; }
        public bool unselectable { get; set; }
        public bool unselectableStatus { get; set; }
        public List<TreeViewModel> children { get; set; }
    }

    public class EnterprisePowerViewModel
    {
        public List<TreeViewModel> Tree { get; set; }
        public List<string> list { get; set; }
    }

    public class EnterpriseWeChatViewModel : EnterpriseWeChat
    {
    }

    public class EnterpriseWeChatPaginationViewModel : PagedCollection<EnterpriseWeChatViewModel>
    {
    }
}

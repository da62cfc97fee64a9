/*
 * Holds the paging filters for WeChat users, web accounts and enterprise WeChat users.
 * WeChatUserByPageDto inherits the name and phone filters of WeChatByPageDto and adds user type
 * and blacklist state.
 */
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    public class WeChatByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class WeChatUserByPageDto : WeChatByPageDto
    {
        public WeChatUserType? UserType { get; set; }
        /// <summary>
        /// Nullable, so listed, unlisted or all users can be selected.
        /// </summary>
        public bool? IsInBlackList { get; set; }
    }

    public class WebAccountConfigByPageDto : PageDtoBase
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// A page of enterprise WeChat users; CompanyName is matched through the ERP's department names.
    /// </summary>
    public class EnterpriseWeChatByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string CompanyName { get; set; }
    }
}

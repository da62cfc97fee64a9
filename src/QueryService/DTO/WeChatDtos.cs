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
        public bool? IsInBlackList { get; set; }
    }

    public class WebAccountConfigByPageDto : PageDtoBase
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
    }
}

using System;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    /// <summary>
    /// A page of enterprise WeChat users; CompanyName is matched through the ERP's department names.
    /// </summary>
    public class EnterpriseWeChatByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string CompanyName { get; set; }
    }

    public class QuickReportQueryDto
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int? WeighbridgeId { get; set; }
    }
}

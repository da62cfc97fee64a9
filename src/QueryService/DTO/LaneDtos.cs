using System;

namespace NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement
{
    public class LaneByPageDto : PageDtoBase
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The filters of the white list and black list pages.
    /// </summary>
    public class LaneListByPageDto : PageDtoBase
    {
        public string PlateNo { get; set; }
        public int? CompanyId { get; set; }
    }

    public class LaneRecordPageDto : PageDtoBase
    {
        public string PlateNo { get; set; }
        public int? LaneId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

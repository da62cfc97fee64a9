using System;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    /// <summary>The filters of a page of shipping lists; a time range is on the creation time.</summary>
    public class ShippingListByPageDto : PageDtoBase
    {
        public string PlateNo { get; set; }
        public string DriverName { get; set; }
        public int? CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int? WeighbridgeId { get; set; }
        public int? WeighingType { get; set; }
        public int? Status { get; set; }
        public string PurchaseCaseNumber { get; set; }
        public string ProductName { get; set; }
        public string DistinguishingCode { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement
{
    /// <summary>The weighbridges in use that a shipping list or queue can change to: all but
    /// WeighbridgeId, and of WeighingType (by the weighing setting) when given.</summary>
    public class WeighbridgeForChangeDto
    {
        public int? WeighbridgeId { get; set; }
        public int? WeighingType { get; set; }
    }
}

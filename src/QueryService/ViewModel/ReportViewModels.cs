/*
 * Holds plain result rows for report statistics: quick report time ranges, overweight comparisons
 * per shipping list, and totals per ship paper.
 */
using System;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics
{
    public class QuickReportOptionViewModel
    {
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class OverweightStatisticsViewModel
    {
        public int ShippingListId { get; set; }
        public string PlateNo { get; set; }
        public string CompanyName { get; set; }
        public string WeighbridgeName { get; set; }
        public string ProductName { get; set; }
        public decimal NetWeight { get; set; }
        public decimal ErpNetWeight { get; set; }
        /// <summary>
        /// Only carried here; nothing in this class derives DiffWeight or DiffRate from NetWeight
        /// and ErpNetWeight.
        /// </summary>
        public decimal DiffWeight { get; set; }
        public decimal DiffRate { get; set; }
        public DateTime? WeighingTime { get; set; }
    }

    public class ShipPaperStatisticsViewModel
    {
        public string ShipPaperNo { get; set; }
        public string PlateNos { get; set; }
        public int ShippingListCount { get; set; }
        /// <summary>
        /// Nullable, so a ship paper row may carry no total while ShippingListCount is still an
        /// int.
        /// </summary>
        public decimal? TotalNetWeight { get; set; }
        public DateTime LastLinkTime { get; set; }
    }
}

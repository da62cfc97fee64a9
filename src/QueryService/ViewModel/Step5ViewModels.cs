using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.EnterpriseWeChat;
using NordeFen.UnattendedWeighing.Proxy.Models;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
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

    /// <summary>
    /// A ship paper linked to a shipping list, filled in from the ERP's shipment.
    /// </summary>
    public class ShipPaperViewModel : Shipment
    {
        public string UniqueId { get; set; }
        public int ShippingListId { get; set; }
        public string ShipPaperNo { get; set; }
        public DateTime LinkTime { get; set; }
        public string IsSellDomwsticallyText { get; set; }
        public string ShipmentDateText { get; set; }
    }
}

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
        public decimal DiffWeight { get; set; }
        public decimal DiffRate { get; set; }
        public DateTime? WeighingTime { get; set; }
    }

    public class ShipPaperStatisticsViewModel
    {
        public string ShipPaperNo { get; set; }
        public string PlateNos { get; set; }
        public int ShippingListCount { get; set; }
        public decimal? TotalNetWeight { get; set; }
        public DateTime LastLinkTime { get; set; }
    }
}

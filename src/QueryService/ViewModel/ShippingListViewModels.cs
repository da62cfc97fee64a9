using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Proxy.Models;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    /// <summary>A shipping list with the names of what it refers to; QueryByIdWithoutPicture leaves out
    /// the picture names.</summary>
    public class ShippingListPageViewModel : ShippingList
    {
        public string WeChatUserName { get; set; }
        public string CompanyName { get; set; }
        public string WeighbridgeName { get; set; }
        public string WeighingTypeName { get; set; }
        public string DistinguishingCodeName { get; set; }
        public string StatusName { get; set; }
    }

    public class ShippingListViewModel : ShippingListPageViewModel
    {
    }

    public class ShippingListPaginationViewModel : PagedCollection<ShippingListViewModel>
    {
    }

    public class WeighbridgeForSquadCenterViewModel : Weighbridge
    {
        public int QueueCount { get; set; }
    }

    public class WeighbridgeDropDownViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A place in the queue of a weighbridge.</summary>
    public class QueueOrderViewModel
    {
        public int QueueOrder { get; set; }
        public int ShippingListId { get; set; }
        public string PlateNo { get; set; }
        public string DriverName { get; set; }
        public ShippingListStatus Status { get; set; }
        public string StatusName { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>A WeChat user (or the one of a plate) and their active shipping lists.</summary>
    public class ManualWeighingInfoViewModel
    {
        public int? WeChatUserId { get; set; }
        public string WeChatUserName { get; set; }
        public string PhoneNumber { get; set; }
        public List<ShippingListViewModel> ShippingLists { get; set; }
    }

    /// <summary>The weighbridge types set for a weighbridge, and the plates the WeChat user has
    /// come with before.</summary>
    public class WeighbridgeTypeForSelectViewModel
    {
        public List<DropDownViewModel> WeighbridgeTypes { get; set; }
        public List<string> PlateNos { get; set; }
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

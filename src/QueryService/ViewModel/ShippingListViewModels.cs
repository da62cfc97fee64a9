using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class ShippingListPageViewModel
    {
        public int Id { get; set; }
        public string AggregateRootId { get; set; }
        public string PlateNo { get; set; }
        public string DriverName { get; set; }
        public string DriverPhone { get; set; }
        public int? WeChatUserId { get; set; }
        public string WeChatUserName { get; set; }
        public int? CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int? WeighbridgeId { get; set; }
        public string WeighbridgeName { get; set; }
        public WeighbridgeType WeighingType { get; set; }
        public string WeighingTypeName { get; set; }
        public string PurchaseCaseNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string DistinguishingCode { get; set; }
        public string DistinguishingCodeName { get; set; }
        public int IsSideWeighing { get; set; }
        public decimal? FirstWeight { get; set; }
        public DateTime? FirstWeighingTime { get; set; }
        public decimal? SecondWeight { get; set; }
        public DateTime? SecondWeighingTime { get; set; }
        public decimal? NetWeight { get; set; }
        public ShippingListStatus Status { get; set; }
        public string StatusName { get; set; }
        public int? QueueOrder { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>One shipping list with everything it holds; the picture names are left out by
    /// QueryByIdWithoutPicture.</summary>
    public class ShippingListViewModel : ShippingListPageViewModel
    {
        public string PlantSaleCode { get; set; }
        public string ContainerNo { get; set; }
        public int TransportType { get; set; }
        public decimal? ErpNetWeight { get; set; }
        public string FirstWeighingPicture { get; set; }
        public string SecondWeighingPicture { get; set; }
        public string SignaturePicture { get; set; }
        public DateTime? ErpWriteBackTime { get; set; }
        public DateTime? DeliverConfirmTime { get; set; }
        public DateTime? ReceiveConfirmTime { get; set; }
        public string Creator { get; set; }
    }

    public class ShippingListPaginationViewModel : PagedCollection<ShippingListViewModel>
    {
    }

    public class WeighbridgeForSquadCenterViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsUsing { get; set; }
        public string PendingRequest { get; set; }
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
}

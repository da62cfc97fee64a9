using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    /// <summary>地秤换秤: the vehicles queued on a weighbridge move to the end of another's queue.</summary>
    public class ChangeScaleCommand
    {
        public int WeighbridgeId { get; set; }
        public int TargetWeighbridgeId { get; set; }
    }

    public class ChangeWeighbridgeUsingStatusCommand
    {
        public int WeighbridgeId { get; set; }
        public bool IsUsing { get; set; }
    }

    /// <summary>手动称重: the first weight of the shipping list while it has none, else the second.</summary>
    public class ManualWeighingCommand
    {
        public int ShippingListId { get; set; }
        public int? WeighbridgeId { get; set; }
        public decimal Weight { get; set; }
        public DateTime? WeighingTime { get; set; }
    }

    /// <summary>修改称量数据: the weights as they should be; the net weight follows.</summary>
    public class ModifyWeighingDataCommand
    {
        public int ShippingListId { get; set; }
        public int? WeighbridgeId { get; set; }
        public decimal? FirstWeight { get; set; }
        public decimal? SecondWeight { get; set; }
        public string Remark { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Command.Weixin
{
    /// <summary>创建派车单 for a WeChat user.</summary>
    public class AddWeighApplicationCommand
    {
        public string PlateNo { get; set; }
        public string DriverName { get; set; }
        public string DriverPhone { get; set; }
        public int? CompanyId { get; set; }
        public int WeighbridgeId { get; set; }
        public WeighbridgeType WeighingType { get; set; }
        public string PurchaseCaseNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string DistinguishingCode { get; set; }
        public int IsSideWeighing { get; set; }
        public string Remark { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Logic.DTO
{
    /// <summary>The result of a manual weighing.</summary>
    public class ManualWeighingDto
    {
        public int ShippingListId { get; set; }
        public string PlateNo { get; set; }
        public int WeighingTimes { get; set; }
        public decimal? FirstWeight { get; set; }
        public decimal? SecondWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public ShippingListStatus Status { get; set; }
    }
}

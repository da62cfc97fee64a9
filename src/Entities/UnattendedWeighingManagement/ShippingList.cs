using System;
using System.ComponentModel;

namespace NordeFen.UnattendedWeighing.Entities.Enums
{
    /// <summary>派车单状态</summary>
    public enum ShippingListStatus
    {
        [Description("待一次称重")] WaitingFirstWeighing = 1,
        [Description("待二次称重")] WaitingSecondWeighing = 2,
        [Description("已完成")] Completed = 3,
        [Description("已作废")] Invalid = 4
    }
}

namespace NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement
{
    using NordeFen.UnattendedWeighing.Entities.Enums;

    /// <summary>
    /// 派车单/发运单: a vehicle's visit to the weighbridge, from application to the second weighing.
    /// QueueOrder is its place in the queue of its weighbridge while it is active.
    /// </summary>
    public class ShippingList
    {
        public int Id { get; set; }
        /// <summary>The id the ERP write-backs know the shipping list by.</summary>
        public string AggregateRootId { get; set; }
        public string PlateNo { get; set; }
        public string DriverName { get; set; }
        public string DriverPhone { get; set; }
        public int? WeChatUserId { get; set; }
        public int? CompanyId { get; set; }
        /// <summary>The ERP contract (purchase case) number, product and distinguishing (remark) code.</summary>
        public string PurchaseCaseNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string DistinguishingCode { get; set; }
        public string PlantSaleCode { get; set; }
        public string ContainerNo { get; set; }
        /// <summary>1 road, 2 railway (railway lists have transportation bills in the ERP).</summary>
        public int TransportType { get; set; } = 1;
        public int? WeighbridgeId { get; set; }
        public WeighbridgeType WeighingType { get; set; }
        public int IsSideWeighing { get; set; }
        public decimal? FirstWeight { get; set; }
        public DateTime? FirstWeighingTime { get; set; }
        public decimal? SecondWeight { get; set; }
        public DateTime? SecondWeighingTime { get; set; }
        public decimal? NetWeight { get; set; }
        /// <summary>The net weight of the ship papers in the ERP, for the overweight check.</summary>
        public decimal? ErpNetWeight { get; set; }
        public ShippingListStatus Status { get; set; } = ShippingListStatus.WaitingFirstWeighing;
        public int? QueueOrder { get; set; }
        public string FirstWeighingPicture { get; set; }
        public string SecondWeighingPicture { get; set; }
        public string SignaturePicture { get; set; }
        public DateTime? ErpWriteBackTime { get; set; }
        public DateTime? DeliverConfirmTime { get; set; }
        public DateTime? ReceiveConfirmTime { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Stores a weight: the first while there is none, else the second, and then the net weight
        /// and the status follow.
        /// </summary>
        public int Weigh(decimal weight, DateTime time)
        {
            if (FirstWeight == null)
            {
                FirstWeight = weight;
                FirstWeighingTime = time;
            }
            else
            {
                SecondWeight = weight;
                SecondWeighingTime = time;
            }
            Follow();
            return SecondWeight == null ? 1 : 2;
        }

        /// <summary>
        /// The net weight is the difference of the two weights; the status is where the weights are;
        /// a completed list leaves the queue.
        /// </summary>
        public void Follow()
        {
            NetWeight = FirstWeight.HasValue && SecondWeight.HasValue ? Math.Abs(FirstWeight.Value - SecondWeight.Value) : (decimal?)null;
            Status = FirstWeight == null ? ShippingListStatus.WaitingFirstWeighing
                : SecondWeight == null ? ShippingListStatus.WaitingSecondWeighing : ShippingListStatus.Completed;
            if (Status == ShippingListStatus.Completed)
                QueueOrder = null;
        }
    }
}

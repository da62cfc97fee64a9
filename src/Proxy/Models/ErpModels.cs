/*
 * These are the row classes that Dapper fills from the ERP queries. Their property names must
 * match the selected column names, because most queries use select *. The one exception is
 * PurchaseCaseNumber, which comes through a column alias. The weight-scale class also works the
 * other way: its properties decide which columns the save writes. Nullable members keep database
 * nulls as null.
 */
using System;
using System.Collections.Generic;

namespace NordeFen.UnattendedWeighing.Proxy.Models
{
    /// <summary>ERP物料信息: one product line of a purchase contract.</summary>
    public class ErpProductInfo
    {
        /// <summary>
        /// Filled from the contract's ContractNo through a column alias.
        /// </summary>
        public string PurchaseCaseNumber { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        /// <summary>The distinguishing code of the goods.</summary>
        public string RemarkCode { get; set; }
        public string SupplierName { get; set; }
        public decimal Quantity { get; set; }
        public string Unit { get; set; }
    }

    /// <summary>原料库存标签: where a product is stored and its stock label.</summary>
    public class ErpProductStoreroomInfo
    {
        public string ProductCode { get; set; }
        public string RemarkCode { get; set; }
        public string StoreroomCode { get; set; }
        public string StoreroomName { get; set; }
        public string StockLabel { get; set; }
        /// <summary>
        /// The storeroom query keeps only the row with the largest StockQuantity for a product.
        /// </summary>
        public decimal StockQuantity { get; set; }
    }

    public class ErpDepartmentInfo
    {
        public string DeptNo { get; set; }
        public string DeptName { get; set; }
    }

    public class ShipmentProduct
    {
        /// <summary>
        /// This is the grouping key that attaches a product to the shipment whose No equals it.
        /// </summary>
        public string ShipPaperNo { get; set; }
        public string ProductNo { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// Nullable, like both weights below, so a missing value in the ERP stays null instead of
        /// becoming 0.
        /// </summary>
        public decimal? Quantity { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? GrossWeight { get; set; }
    }

    /// <summary>
    /// 发运单 (ship paper) of the ERP with its products.
    /// </summary>
    public class Shipment
    {
        public string No { get; set; }
        public string CarNo { get; set; }
        /// <summary>
        /// The name stands as spelled and must match its column, as does CutomerName; renaming
        /// either stops select * from filling it.
        /// </summary>
        public bool IsSellDomwstically { get; set; }
        public string CutomerName { get; set; }
        public DateTime ShipmentDate { get; set; }
        /// <summary>
        /// Not a ShipPaper column: the proxy sets this after loading, with an empty list when a
        /// shipment has no products.
        /// </summary>
        public List<ShipmentProduct> Products { get; set; }
        public string TransportationManagementOffice { get; set; }
        public string WarehouseManagementUnit { get; set; }
        public string Carrier { get; set; }
        public string LoadingAndOutgoingPort { get; set; }
        /// <summary>
        /// The totals are text, not numbers, so they arrive exactly as stored.
        /// </summary>
        public string Total { get; set; }
        public string TotalNetWeight { get; set; }
        public string TotalGrossWeight { get; set; }
        public string CarDealership { get; set; }
        public string DeliveryMethod { get; set; }
    }

    public class ErpDistinguishingCode
    {
        public string CodeItem { get; set; }
        public string CodeName { get; set; }
        public string CodeType { get; set; }
    }

    public class ErpPlant
    {
        public string PlantCode { get; set; }
        public string PlantName { get; set; }
        public string ProductNo { get; set; }
        public string SaleCode { get; set; }
    }

    public class ErpContainer
    {
        public string ContainerCode { get; set; }
        public string ContainerName { get; set; }
        public string PlantSaleCode { get; set; }
        public string ContractNo { get; set; }
    }

    public class ErpAllProductInfo
    {
        public string ProductNo { get; set; }
        public string ProductName { get; set; }
        public string Specification { get; set; }
        public string Unit { get; set; }
    }

    /// <summary>
    /// A row of the ERP's SLSM weight-scale middle table, where the site's weighing results go.
    /// </summary>
    public class ErpSLSMWeightScale
    {
        /// <summary>
        /// Left out of the save's column list, so the database assigns it; it is also a lookup key.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The other lookup key for reading a weight-scale row.
        /// </summary>
        public string AggregateRootId { get; set; }
        public int? ShippingListId { get; set; }
        public string CarNo { get; set; }
        public string ContractNo { get; set; }
        public string ProductNo { get; set; }
        public string ProductName { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? TareWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public DateTime? WeighTime { get; set; }
        public bool IsConfirmed { get; set; }
        public bool IsDelivered { get; set; }
        public bool IsReceived { get; set; }
        /// <summary>
        /// Overwritten with the current time on every save, whatever the caller set.
        /// </summary>
        public DateTime? UpdateTime { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Proxy.Models.Transportation
{
    /// <summary>
    /// 铁路运单 of a ship paper.
    /// </summary>
    public class TransportationBill
    {
        public string BillNo { get; set; }
        /// <summary>
        /// The key by which bills are fetched for a list of ship papers.
        /// </summary>
        public string ShipPaperNo { get; set; }
        public string WagonNo { get; set; }
        public string FromStation { get; set; }
        public string ToStation { get; set; }
        public decimal? Weight { get; set; }
        public DateTime? BillDate { get; set; }
    }
}

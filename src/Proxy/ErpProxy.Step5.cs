using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;

namespace NordeFen.UnattendedWeighing.Proxy.Models
{
    public class ErpDepartmentInfo
    {
        public string DeptNo { get; set; }
        public string DeptName { get; set; }
    }

    public class ShipmentProduct
    {
        public string ShipPaperNo { get; set; }
        public string ProductNo { get; set; }
        public string ProductName { get; set; }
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
        public bool IsSellDomwstically { get; set; }
        public string CutomerName { get; set; }
        public DateTime ShipmentDate { get; set; }
        public List<ShipmentProduct> Products { get; set; }
        public string TransportationManagementOffice { get; set; }
        public string WarehouseManagementUnit { get; set; }
        public string Carrier { get; set; }
        public string LoadingAndOutgoingPort { get; set; }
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
        public int Id { get; set; }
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
        public string ShipPaperNo { get; set; }
        public string WagonNo { get; set; }
        public string FromStation { get; set; }
        public string ToStation { get; set; }
        public decimal? Weight { get; set; }
        public DateTime? BillDate { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Proxy
{
    public partial interface IErpProxy
    {
        IEnumerable<ErpDepartmentInfo> QueryDepartmentInfos();
        IEnumerable<ErpDepartmentInfo> QueryDepartmentInfosWithoutRootDep();
        IEnumerable<ErpDepartmentInfo> FuzzySearchDepartmentInfos(string searchInput);
        List<string> GetDepartmentNosByName(string name);
        List<Shipment> QueryShipment(string carNo);
        List<Shipment> QueryShipment(List<string> shipPaperNos);
        List<ErpDistinguishingCode> QueryErpAllDistinguishingCode();
        ErpDistinguishingCode QueryErpDistinguishingCodeByItemCode(string itemCode);
        List<ErpDistinguishingCode> QueryErpDistinguishingCode(string searchInput);
        List<ErpPlant> QueryAllErpPlant();
        List<ErpPlant> QueryErpPlant(string searchInput);
        IEnumerable<ErpPlant> QueryPlantByProductNoAndSaleCode(string productNo, string saleCode);
        List<ErpContainer> QueryContainers();
        List<ErpContainer> QueryContainersByFuzzySearch(string searchInput, string plantSaleCode, string purchaseCaseNumber);
        IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string productNo, string productName);
        IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string searchText);
        ErpSLSMWeightScale GetErpSLSMWeightScale(int id);
        ErpSLSMWeightScale GetErpSLSMWeightScale(string aggregateRootId);
        void SaveErpSLSMWeightScale(ErpSLSMWeightScale scale);
        IEnumerable<TransportationBill> QueryTransportationBills(List<string> shipPaperNos);
    }

    public partial class ErpProxy
    {
        /// <summary>
        /// The rows of a table whose code or name holds the search text (all rows without one), by code.
        /// </summary>
        private static List<T> Search<T>(string table, string code, string name, string s) =>
            Query<T>($"select * from {table} where @s is null or {code} like concat('%',@s,'%') or {name} like concat('%',@s,'%') order by {code}", new { s });

        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfos() => FuzzySearchDepartmentInfos(null);

        /// <summary>
        /// The departments below the roots (a root has a one-character number).
        /// </summary>
        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfosWithoutRootDep() =>
            Query<ErpDepartmentInfo>("select * from Department where char_length(DeptNo)>1 order by DeptNo");

        public IEnumerable<ErpDepartmentInfo> FuzzySearchDepartmentInfos(string searchInput) => Search<ErpDepartmentInfo>("Department", "DeptNo", "DeptName", searchInput);

        public List<string> GetDepartmentNosByName(string name) => Query<string>("select DeptNo from Department where DeptName like concat('%',@name,'%')", new { name });

        public List<Shipment> QueryShipment(string carNo) => Shipments("CarNo=@carNo", new { carNo });

        public List<Shipment> QueryShipment(List<string> shipPaperNos) => Shipments("No in @shipPaperNos", new { shipPaperNos = shipPaperNos ?? new List<string>() });

        private static List<Shipment> Shipments(string where, object param)
        {
            var shipments = Query<Shipment>("select * from ShipPaper where " + where + " order by ShipmentDate desc, No", param);
            var products = Query<ShipmentProduct>("select * from ShipPaperProduct where ShipPaperNo in @nos order by Id", new { nos = shipments.Select(x => x.No) })
                .ToLookup(x => x.ShipPaperNo);
            shipments.ForEach(x => x.Products = products[x.No].ToList());
            return shipments;
        }

        public List<ErpDistinguishingCode> QueryErpAllDistinguishingCode() => QueryErpDistinguishingCode(null);

        public ErpDistinguishingCode QueryErpDistinguishingCodeByItemCode(string itemCode) =>
            Query<ErpDistinguishingCode>("select * from DistinguishingCode where CodeItem=@itemCode", new { itemCode }).FirstOrDefault();

        public List<ErpDistinguishingCode> QueryErpDistinguishingCode(string searchInput) => Search<ErpDistinguishingCode>("DistinguishingCode", "CodeItem", "CodeName", searchInput);

        public List<ErpPlant> QueryAllErpPlant() => QueryErpPlant(null);

        public List<ErpPlant> QueryErpPlant(string searchInput) => Search<ErpPlant>("Plant", "PlantCode", "PlantName", searchInput);

        public IEnumerable<ErpPlant> QueryPlantByProductNoAndSaleCode(string productNo, string saleCode) =>
            Query<ErpPlant>("select * from Plant where ProductNo=@productNo and SaleCode=@saleCode order by PlantCode", new { productNo, saleCode });

        public List<ErpContainer> QueryContainers() => QueryContainersByFuzzySearch(null, null, null);

        public List<ErpContainer> QueryContainersByFuzzySearch(string searchInput, string plantSaleCode, string purchaseCaseNumber) =>
            Query<ErpContainer>(@"select * from Container where (@s is null or ContainerCode like concat('%',@s,'%') or ContainerName like concat('%',@s,'%'))
                and (@plantSaleCode is null or PlantSaleCode=@plantSaleCode) and (@purchaseCaseNumber is null or ContractNo=@purchaseCaseNumber)
                order by ContainerCode", new { s = searchInput, plantSaleCode, purchaseCaseNumber });

        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string productNo, string productName) =>
            Query<ErpAllProductInfo>(@"select * from AllProduct where (@productNo is null or ProductNo like concat('%',@productNo,'%'))
                and (@productName is null or ProductName like concat('%',@productName,'%')) order by ProductNo", new { productNo, productName });

        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string searchText) => Search<ErpAllProductInfo>("AllProduct", "ProductNo", "ProductName", searchText);

        public ErpSLSMWeightScale GetErpSLSMWeightScale(int id) => Scale("Id", id);

        public ErpSLSMWeightScale GetErpSLSMWeightScale(string aggregateRootId) => Scale("AggregateRootId", aggregateRootId);

        private static ErpSLSMWeightScale Scale(string column, object value) =>
            Query<ErpSLSMWeightScale>($"select * from SLSMWeightScale where {column}=@value", new { value }).FirstOrDefault();

        /// <summary>
        /// Writes a weighing result to the middle table: a new row for a new aggregate root, else its row is overwritten.
        /// </summary>
        public void SaveErpSLSMWeightScale(ErpSLSMWeightScale scale)
        {
            scale.UpdateTime = DateTime.Now;
            var columns = typeof(ErpSLSMWeightScale).GetProperties().Select(p => p.Name).Where(n => n != "Id").ToList();
            using (var db = Open())
                db.Execute($@"insert into SLSMWeightScale ({string.Join(",", columns)}) values ({string.Join(",", columns.Select(n => "@" + n))})
                    on duplicate key update {string.Join(",", columns.Select(n => n + "=values(" + n + ")"))}", scale);
        }

        public IEnumerable<TransportationBill> QueryTransportationBills(List<string> shipPaperNos) =>
            Query<TransportationBill>("select * from TransportationBill where ShipPaperNo in @shipPaperNos order by BillNo", new { shipPaperNos });
    }
}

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
        public List<ShipmentProduct> Products { get; set; } = new List<ShipmentProduct>();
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
        private const string Like = " like concat('%',@s,'%')";

        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfos()
        {
            return Query<ErpDepartmentInfo>("select DeptNo, DeptName from Department order by DeptNo");
        }

        /// <summary>
        /// The departments below the roots (a root has a one-character number).
        /// </summary>
        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfosWithoutRootDep()
        {
            return Query<ErpDepartmentInfo>("select DeptNo, DeptName from Department where char_length(DeptNo)>1 order by DeptNo");
        }

        public IEnumerable<ErpDepartmentInfo> FuzzySearchDepartmentInfos(string searchInput)
        {
            return Query<ErpDepartmentInfo>("select DeptNo, DeptName from Department where @s is null or DeptNo" + Like + " or DeptName" + Like + " order by DeptNo", new { s = searchInput });
        }

        public List<string> GetDepartmentNosByName(string name)
        {
            return Query<string>("select DeptNo from Department where DeptName" + Like, new { s = name });
        }

        public List<Shipment> QueryShipment(string carNo)
        {
            return Shipments("CarNo=@carNo", new { carNo });
        }

        public List<Shipment> QueryShipment(List<string> shipPaperNos)
        {
            return Shipments("No in @shipPaperNos", new { shipPaperNos = shipPaperNos ?? new List<string>() });
        }

        private static List<Shipment> Shipments(string where, object param)
        {
            var shipments = Query<Shipment>("select * from ShipPaper where " + where + " order by ShipmentDate desc, No", param);
            var nos = shipments.Select(x => x.No).ToList();
            var products = Query<ShipmentProduct>("select * from ShipPaperProduct where ShipPaperNo in @nos order by Id", new { nos })
                .ToLookup(x => x.ShipPaperNo);
            shipments.ForEach(x => x.Products = products[x.No].ToList());
            return shipments;
        }

        public List<ErpDistinguishingCode> QueryErpAllDistinguishingCode()
        {
            return Query<ErpDistinguishingCode>("select * from DistinguishingCode order by CodeItem");
        }

        public ErpDistinguishingCode QueryErpDistinguishingCodeByItemCode(string itemCode)
        {
            return Query<ErpDistinguishingCode>("select * from DistinguishingCode where CodeItem=@itemCode", new { itemCode }).FirstOrDefault();
        }

        public List<ErpDistinguishingCode> QueryErpDistinguishingCode(string searchInput)
        {
            return Query<ErpDistinguishingCode>("select * from DistinguishingCode where @s is null or CodeItem" + Like + " or CodeName" + Like + " order by CodeItem", new { s = searchInput });
        }

        public List<ErpPlant> QueryAllErpPlant()
        {
            return Query<ErpPlant>("select * from Plant order by PlantCode");
        }

        public List<ErpPlant> QueryErpPlant(string searchInput)
        {
            return Query<ErpPlant>("select * from Plant where @s is null or PlantCode" + Like + " or PlantName" + Like + " order by PlantCode", new { s = searchInput });
        }

        public IEnumerable<ErpPlant> QueryPlantByProductNoAndSaleCode(string productNo, string saleCode)
        {
            return Query<ErpPlant>("select * from Plant where ProductNo=@productNo and SaleCode=@saleCode order by PlantCode", new { productNo, saleCode });
        }

        public List<ErpContainer> QueryContainers()
        {
            return Query<ErpContainer>("select * from Container order by ContainerCode");
        }

        /// <summary>
        /// Containers by code or name, narrowed to a plant's sale code and a contract when given.
        /// </summary>
        public List<ErpContainer> QueryContainersByFuzzySearch(string searchInput, string plantSaleCode, string purchaseCaseNumber)
        {
            return Query<ErpContainer>(@"select * from Container where (@s is null or ContainerCode" + Like + " or ContainerName" + Like + @")
                and (@plantSaleCode is null or PlantSaleCode=@plantSaleCode) and (@purchaseCaseNumber is null or ContractNo=@purchaseCaseNumber)
                order by ContainerCode", new { s = searchInput, plantSaleCode, purchaseCaseNumber });
        }

        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string productNo, string productName)
        {
            return Query<ErpAllProductInfo>(@"select * from AllProduct where (@productNo is null or ProductNo like concat('%',@productNo,'%'))
                and (@productName is null or ProductName like concat('%',@productName,'%')) order by ProductNo", new { productNo, productName });
        }

        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string searchText)
        {
            return Query<ErpAllProductInfo>("select * from AllProduct where @s is null or ProductNo" + Like + " or ProductName" + Like + " order by ProductNo", new { s = searchText });
        }

        public ErpSLSMWeightScale GetErpSLSMWeightScale(int id)
        {
            return Query<ErpSLSMWeightScale>("select * from SLSMWeightScale where Id=@id", new { id }).FirstOrDefault();
        }

        public ErpSLSMWeightScale GetErpSLSMWeightScale(string aggregateRootId)
        {
            return Query<ErpSLSMWeightScale>("select * from SLSMWeightScale where AggregateRootId=@aggregateRootId", new { aggregateRootId }).FirstOrDefault();
        }

        /// <summary>
        /// Writes a weighing result to the middle table: a new row for a new aggregate root, else
        /// its row is overwritten.
        /// </summary>
        public void SaveErpSLSMWeightScale(ErpSLSMWeightScale scale)
        {
            scale.UpdateTime = DateTime.Now;
            using (var db = Open())
                db.Execute(@"insert into SLSMWeightScale (AggregateRootId, ShippingListId, CarNo, ContractNo, ProductNo, ProductName, GrossWeight,
                TareWeight, NetWeight, WeighTime, IsConfirmed, IsDelivered, IsReceived, UpdateTime) values (@AggregateRootId, @ShippingListId, @CarNo,
                @ContractNo, @ProductNo, @ProductName, @GrossWeight, @TareWeight, @NetWeight, @WeighTime, @IsConfirmed, @IsDelivered, @IsReceived, @UpdateTime)
                on duplicate key update ShippingListId=values(ShippingListId), CarNo=values(CarNo), ContractNo=values(ContractNo),
                ProductNo=values(ProductNo), ProductName=values(ProductName), GrossWeight=values(GrossWeight), TareWeight=values(TareWeight),
                NetWeight=values(NetWeight), WeighTime=values(WeighTime), IsConfirmed=values(IsConfirmed), IsDelivered=values(IsDelivered),
                IsReceived=values(IsReceived), UpdateTime=values(UpdateTime)", scale);
        }

        public IEnumerable<TransportationBill> QueryTransportationBills(List<string> shipPaperNos)
        {
            return Query<TransportationBill>("select * from TransportationBill where ShipPaperNo in @shipPaperNos order by BillNo", new { shipPaperNos });
        }
    }
}

/*
 * Every query opens a new MySQL connection from the "Erp" connection string and runs parameterised
 * SQL through Dapper. Its rows are copied into lists before the connection is disposed. A shared
 * search helper makes the search text optional, so a null text returns every row, and the "all"
 * methods simply pass null to it. Shipments are loaded with a second query for their products and
 * joined in memory. The weight-scale save builds an insert-or-update statement from the entity's
 * own property names.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
using MySqlConnector;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;

namespace NordeFen.UnattendedWeighing.Proxy
{
    /// <summary>
    /// Look-ups in, and write-backs to, the plant's ERP.
    /// </summary>
    public interface IErpProxy
    {
        IEnumerable<ErpProductInfo> QueryProductInfoByContractNo(string purchaseCaseNumber);
        ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode);
        void InsertAttendanceRecords(IEnumerable<AttendanceRecord> records);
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

    /// <summary>
    /// Reads and writes the ERP's database (connection string "Erp") with its own SQL.
    /// </summary>
    public class ErpProxy : IErpProxy
    {
        /// <summary>
        /// The "Erp" connection-string entry must exist in the configuration, or the lookup yields
        /// null before any query runs.
        /// </summary>
        private static IDbConnection Open()
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings["Erp"].ConnectionString);
        }

        /// <summary>
        /// ToList runs inside the using block, so every row is read before the connection closes;
        /// Dapper opens the closed connection itself for the call.
        /// </summary>
        private static List<T> Query<T>(string sql, object param = null)
        {
            using (var db = Open())
                return db.Query<T>(sql, param).ToList();
        }

        public IEnumerable<ErpProductInfo> QueryProductInfoByContractNo(string purchaseCaseNumber)
        {
            // ContractNo is aliased to PurchaseCaseNumber so that it maps onto the model's
            // property name; the lines come back in contract line order.
            return Query<ErpProductInfo>(@"select ContractNo PurchaseCaseNumber, ProductCode, ProductName, RemarkCode, SupplierName,
                Quantity, Unit from PurchaseContractItem where ContractNo=@purchaseCaseNumber order by LineNo", new { purchaseCaseNumber });
        }

        public ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode)
        {
            // A null remarkCode matches any remark code. Among the matching rows, the one with the
            // largest StockQuantity wins, for example 500 over 120; null is returned when nothing
            // matches.
            return Query<ErpProductStoreroomInfo>(@"select ProductCode, RemarkCode, StoreroomCode, StoreroomName, StockLabel, StockQuantity
                from ProductStoreroom where ProductCode=@productCode and (@remarkCode is null or RemarkCode=@remarkCode)
                order by StockQuantity desc limit 1", new { productCode, remarkCode }).FirstOrDefault();
        }

        /// <summary>Writes gate attendance records into the ERP's attendance table.</summary>
        public void InsertAttendanceRecords(IEnumerable<AttendanceRecord> records)
        {
            // Dapper runs the insert once for each record in the sequence. Id comes from the
            // record, and SyncTime is the database's own now().
            using (var db = Open())
                db.Execute(@"insert into HrAttendance (Id, EmployeeNo, EmployeeName, AttendanceType, AttendanceTime, SyncTime)
                    values (@Id, @EmployeeNo, @EmployeeName, @AttendanceType, @AttendanceTime, now())", records);
        }

        /// <summary>
        /// The rows of a table whose code or name holds the search text (all rows without one), by code.
        /// </summary>
        private static List<T> Search<T>(string table, string code, string name, string searchText) =>
            Query<T>($"select * from {table} where @searchText is null or {code} like concat('%',@searchText,'%') or {name} like concat('%',@searchText,'%') order by {code}", new { searchText });

        /// <summary>
        /// A null search text makes the shared search return every department, ordered by DeptNo.
        /// </summary>
        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfos() => FuzzySearchDepartmentInfos(null);

        /// <summary>
        /// The departments below the roots (a root has a one-character number).
        /// </summary>
        public IEnumerable<ErpDepartmentInfo> QueryDepartmentInfosWithoutRootDep() =>
            Query<ErpDepartmentInfo>("select * from Department where char_length(DeptNo)>1 order by DeptNo");

        public IEnumerable<ErpDepartmentInfo> FuzzySearchDepartmentInfos(string searchInput) => Search<ErpDepartmentInfo>("Department", "DeptNo", "DeptName", searchInput);

        /// <summary>
        /// The name is matched as a substring, so one name can return several department numbers,
        /// or none.
        /// </summary>
        public List<string> GetDepartmentNosByName(string name) => Query<string>("select DeptNo from Department where DeptName like concat('%',@name,'%')", new { name });

        public List<Shipment> QueryShipment(string carNo) => Shipments("CarNo=@carNo", new { carNo });

        /// <summary>
        /// A null list becomes an empty one, which Dapper expands into an in-clause that matches no
        /// rows. The result is then an empty list.
        /// </summary>
        public List<Shipment> QueryShipment(List<string> shipPaperNos) => Shipments("No in @shipPaperNos", new { shipPaperNos = shipPaperNos ?? new List<string>() });

        /// <summary>
        /// The where fragment comes from the two QueryShipment overloads and is concatenated into
        /// the SQL, while its values stay parameterised. Shipments are listed newest first, then by
        /// No.
        /// </summary>
        private static List<Shipment> Shipments(string where, object param)
        {
            var shipments = Query<Shipment>("select * from ShipPaper where " + where + " order by ShipmentDate desc, No", param);
            // Products of all the found shipments are fetched in one query and grouped by
            // ShipPaperNo. If no shipments were found, the key list is empty and this query
            // matches nothing.
            var products = Query<ShipmentProduct>("select * from ShipPaperProduct where ShipPaperNo in @nos order by Id", new { nos = shipments.Select(x => x.No) })
                .ToLookup(x => x.ShipPaperNo);
            // Indexing a lookup with a missing key yields an empty sequence. So if shipment A has
            // two product rows and B has none, A gets two products and B gets an empty list, not
            // null.
            shipments.ForEach(x => x.Products = products[x.No].ToList());
            return shipments;
        }

        public List<ErpDistinguishingCode> QueryErpAllDistinguishingCode() => QueryErpDistinguishingCode(null);

        /// <summary>
        /// The item code must match exactly; the result is null when no such code exists.
        /// </summary>
        public ErpDistinguishingCode QueryErpDistinguishingCodeByItemCode(string itemCode) =>
            Query<ErpDistinguishingCode>("select * from DistinguishingCode where CodeItem=@itemCode", new { itemCode }).FirstOrDefault();

        public List<ErpDistinguishingCode> QueryErpDistinguishingCode(string searchInput) => Search<ErpDistinguishingCode>("DistinguishingCode", "CodeItem", "CodeName", searchInput);

        public List<ErpPlant> QueryAllErpPlant() => QueryErpPlant(null);

        public List<ErpPlant> QueryErpPlant(string searchInput) => Search<ErpPlant>("Plant", "PlantCode", "PlantName", searchInput);

        /// <summary>
        /// Both values must match exactly here, unlike the substring matching of the plant search.
        /// </summary>
        public IEnumerable<ErpPlant> QueryPlantByProductNoAndSaleCode(string productNo, string saleCode) =>
            Query<ErpPlant>("select * from Plant where ProductNo=@productNo and SaleCode=@saleCode order by PlantCode", new { productNo, saleCode });

        public List<ErpContainer> QueryContainers() => QueryContainersByFuzzySearch(null, null, null);

        /// <summary>
        /// Each of the three filters is skipped when null, and the given ones are combined with
        /// AND. Passing only plantSaleCode "P1" returns every container of that sale code; passing
        /// all three as null returns every container.
        /// </summary>
        public List<ErpContainer> QueryContainersByFuzzySearch(string searchInput, string plantSaleCode, string purchaseCaseNumber) =>
            Query<ErpContainer>(@"select * from Container where (@searchInput is null or ContainerCode like concat('%',@searchInput,'%') or ContainerName like concat('%',@searchInput,'%'))
                and (@plantSaleCode is null or PlantSaleCode=@plantSaleCode) and (@purchaseCaseNumber is null or ContractNo=@purchaseCaseNumber)
                order by ContainerCode", new { searchInput, plantSaleCode, purchaseCaseNumber });

        /// <summary>
        /// Both parts match as substrings and must hold together, whereas the single-text overload
        /// below matches the text against either column.
        /// </summary>
        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string productNo, string productName) =>
            Query<ErpAllProductInfo>(@"select * from AllProduct where (@productNo is null or ProductNo like concat('%',@productNo,'%'))
                and (@productName is null or ProductName like concat('%',@productName,'%')) order by ProductNo", new { productNo, productName });

        public IEnumerable<ErpAllProductInfo> QueryAllProductInfos(string searchText) => Search<ErpAllProductInfo>("AllProduct", "ProductNo", "ProductName", searchText);

        public ErpSLSMWeightScale GetErpSLSMWeightScale(int id) => Scale("Id", id);

        public ErpSLSMWeightScale GetErpSLSMWeightScale(string aggregateRootId) => Scale("AggregateRootId", aggregateRootId);

        /// <summary>
        /// The column name comes only from the two overloads above; the value stays a parameter.
        /// Returns the first matching row, or null.
        /// </summary>
        private static ErpSLSMWeightScale Scale(string column, object value) =>
            Query<ErpSLSMWeightScale>($"select * from SLSMWeightScale where {column}=@value", new { value }).FirstOrDefault();

        /// <summary>
        /// Writes a weighing result to the middle table: a new row for a new aggregate root, else its row is overwritten.
        /// </summary>
        public void SaveErpSLSMWeightScale(ErpSLSMWeightScale scale)
        {
            // UpdateTime is stamped before the statement is built, so it is written in both the
            // insert and the update.
            scale.UpdateTime = DateTime.Now;
            // Every public property except Id becomes a column, so each property name must equal a
            // column of SLSMWeightScale, and Id is left to the database.
            var columns = typeof(ErpSLSMWeightScale).GetProperties().Select(p => p.Name).Where(n => n != "Id").ToList();
            // On a unique-key collision, on duplicate key update overwrites every listed column
            // with the incoming values(...), so a resave replaces the whole row except its Id.
            using (var db = Open())
                db.Execute($@"insert into SLSMWeightScale ({string.Join(",", columns)}) values ({string.Join(",", columns.Select(n => "@" + n))})
                    on duplicate key update {string.Join(",", columns.Select(n => n + "=values(" + n + ")"))}", scale);
        }

        /// <summary>
        /// Returns the bills of all the listed ship papers together, ordered by BillNo.
        /// </summary>
        public IEnumerable<TransportationBill> QueryTransportationBills(List<string> shipPaperNos) =>
            Query<TransportationBill>("select * from TransportationBill where ShipPaperNo in @shipPaperNos order by BillNo", new { shipPaperNos });
    }
}

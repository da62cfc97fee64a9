using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
using MySqlConnector;
using NordeFen.UnattendedWeighing.Proxy.Models;

namespace NordeFen.UnattendedWeighing.Proxy
{
    /// <summary>
    /// Look-ups in, and write-backs to, the plant's ERP. Partial: each step adds the members its
    /// callers use in a file of its own.
    /// </summary>
    public partial interface IErpProxy
    {
        IEnumerable<ErpProductInfo> QueryProductInfoByContractNo(string purchaseCaseNumber);
        ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode);
    }

    /// <summary>
    /// Reads and writes the ERP's database (connection string "Erp") with its own SQL.
    /// </summary>
    public partial class ErpProxy : IErpProxy
    {
        private static IDbConnection Open()
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings["Erp"].ConnectionString);
        }

        private static List<T> Query<T>(string sql, object param = null)
        {
            using (var db = Open())
                return db.Query<T>(sql, param).ToList();
        }

        public IEnumerable<ErpProductInfo> QueryProductInfoByContractNo(string purchaseCaseNumber)
        {
            return Query<ErpProductInfo>(@"select ContractNo PurchaseCaseNumber, ProductCode, ProductName, RemarkCode, SupplierName,
                Quantity, Unit from PurchaseContractItem where ContractNo=@purchaseCaseNumber order by LineNo", new { purchaseCaseNumber });
        }

        public ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode)
        {
            return Query<ErpProductStoreroomInfo>(@"select ProductCode, RemarkCode, StoreroomCode, StoreroomName, StockLabel, StockQuantity
                from ProductStoreroom where ProductCode=@productCode and (@remarkCode is null or RemarkCode=@remarkCode)
                order by StockQuantity desc limit 1", new { productCode, remarkCode }).FirstOrDefault();
        }
    }
}

namespace NordeFen.UnattendedWeighing.Proxy.Models
{
    /// <summary>ERP物料信息: one product line of a purchase contract.</summary>
    public class ErpProductInfo
    {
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
        public decimal StockQuantity { get; set; }
    }
}

using System;

namespace NordeFen.UnattendedWeighing.Entities.EnterpriseWeChat
{
    public class EnterpriseWeChat
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string DeptNo { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// The permissions of an enterprise WeChat user; the departments it may see hang on it.
    /// </summary>
    public class EnterpriseWeChatPermissions
    {
        public int Id { get; set; }
        public int EnterpriseWeChatId { get; set; }
    }

    public class EnterpriseWeChatDepartment
    {
        public int Id { get; set; }
        public int EnterpriseWeChatPermissionsId { get; set; }
        public string DeptNo { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement
{
    /// <summary>
    /// An ERP ship paper linked to a shipping list; the papers of one link share its LinkTime.
    /// </summary>
    public class ShippingListShipPaper
    {
        public int Id { get; set; }
        public int ShippingListId { get; set; }
        public string ShipPaperNo { get; set; }
        public DateTime LinkTime { get; set; }
    }
}

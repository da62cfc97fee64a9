using System.Collections.Generic;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    /// <summary>
    /// An enterprise WeChat user to add (Id -1) or update.
    /// </summary>
    public class EnterpriseWeChatEditCommand
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string DeptNo { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// The ERP department numbers an enterprise WeChat user (Id) may see.
    /// </summary>
    public class EditEnterpriseDepartmentCommand
    {
        public int Id { get; set; }
        public List<string> List { get; set; } = new List<string>();
    }
}

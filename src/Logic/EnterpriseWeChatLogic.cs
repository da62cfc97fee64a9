/*
 * Adds and updates enterprise WeChat users through the TableLogic base, and manages the department
 * numbers attached to a user's permissions row. The department methods take a permissions Id. A
 * caller therefore first gets that Id from CreatePermissions, which finds the user's row or
 * inserts one, and then inserts or deletes department numbers under it. Users and departments are
 * linked only through that permissions row.
 */
using System;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.EnterpriseWeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class EnterpriseWeChatLogic : TableLogic<EnterpriseWeChat>, IEnterpriseWeChatLogic
    {
        private readonly IUpdateRepository<EnterpriseWeChatPermissions> _permissions;
        private readonly IUpdateRepository<EnterpriseWeChatDepartment> _departments;

        public EnterpriseWeChatLogic(IUpdateRepository<EnterpriseWeChat> users, IUpdateRepository<EnterpriseWeChatPermissions> permissions,
            IUpdateRepository<EnterpriseWeChatDepartment> departments) : base(users, "企业微信用户不存在")
        {
            _permissions = permissions;
            _departments = departments;
        }

        public void EnterpriseWeChatInsert(EnterpriseWeChatEditCommand command) =>
            Inserted(Check(command).CopyTo(new EnterpriseWeChat { CreateTime = DateTime.Now }), command);

        /// <summary>
        /// Check runs before Stored, so a blank or taken UserId is rejected before the stored row
        /// is looked up. The command is then applied to that stored row.
        /// </summary>
        public void EnterpriseWeChatUpdate(EnterpriseWeChatEditCommand command) => Updated(Check(command).CopyTo(Stored(command.Id)), command);

        private EnterpriseWeChatEditCommand Check(EnterpriseWeChatEditCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.UserId) && !string.IsNullOrWhiteSpace(command.Name), "企业微信账号和姓名不能为空");
            // Id<>@Id lets an update keep its own UserId. On insert the command's Id matches no
            // row, so any existing row with the same UserId fails the check.
            Require(!Rows.Find("UserId=@UserId and Id<>@Id", new { command.UserId, command.Id }).Any(), "企业微信账号已存在");
            return command;
        }

        /// <summary>
        /// The permissions row of the user, made when it has none yet; returns its Id.
        /// </summary>
        public int CreatePermissions(EditEnterpriseDepartmentCommand command)
        {
            // Called only to confirm the user exists. A null command passes 0.
            Stored(command?.Id ?? 0);
            var permissions = _permissions.Find("EnterpriseWeChatId=@Id", new { command.Id }).FirstOrDefault();
            Record(command);
            // Returns the Id of the existing row. Otherwise it inserts a row and converts Insert's
            // result to int, so repeated calls for the same user reuse the first row found.
            return permissions?.Id ?? Convert.ToInt32(_permissions.Insert(new EnterpriseWeChatPermissions { EnterpriseWeChatId = command.Id }));
        }

        public void EnterpriseWeChatDepartmentInsert(int permissionsId, string deptNo)
        {
            _departments.Insert(new EnterpriseWeChatDepartment { EnterpriseWeChatPermissionsId = permissionsId, DeptNo = deptNo });
            Record(new { permissionsId, deptNo }, "EnterpriseWeChatDepartmentInsert");
        }

        public void EnterpriseWeChatDepartmentDelete(int permissionsId, string deptNo)
        {
            // Deletes by permissions Id and number together. One call removes every copy of that
            // number under the row, and removes nothing when the number is absent.
            _departments.Execute("delete from EnterpriseWeChatDepartment where EnterpriseWeChatPermissionsId=@permissionsId and DeptNo=@deptNo", new { permissionsId, deptNo });
            Record(new { permissionsId, deptNo }, "EnterpriseWeChatDepartmentDelete");
        }
    }
}

using System;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.EnterpriseWeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class EnterpriseWeChatLogic : LogicBase, IEnterpriseWeChatLogic
    {
        private readonly IUpdateRepository<EnterpriseWeChat> _users;
        private readonly IUpdateRepository<EnterpriseWeChatPermissions> _permissions;
        private readonly IUpdateRepository<EnterpriseWeChatDepartment> _departments;

        public EnterpriseWeChatLogic(IUpdateRepository<EnterpriseWeChat> users, IUpdateRepository<EnterpriseWeChatPermissions> permissions,
            IUpdateRepository<EnterpriseWeChatDepartment> departments)
        {
            _users = users;
            _permissions = permissions;
            _departments = departments;
        }

        public void EnterpriseWeChatInsert(EnterpriseWeChatEditCommand command)
        {
            Check(command);
            _users.Insert(Fill(new EnterpriseWeChat { CreateTime = DateTime.Now }, command));
            Record(command);
        }

        public void EnterpriseWeChatUpdate(EnterpriseWeChatEditCommand command)
        {
            Check(command);
            var user = _users.Get(command.Id);
            Require(user != null, "企业微信用户不存在");
            _users.Update(Fill(user, command));
            Record(command);
        }

        private void Check(EnterpriseWeChatEditCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.UserId) && !string.IsNullOrWhiteSpace(command.Name), "企业微信账号和姓名不能为空");
            Require(!_users.Find("UserId=@UserId and Id<>@Id", new { command.UserId, command.Id }).Any(), "企业微信账号已存在");
        }

        private static EnterpriseWeChat Fill(EnterpriseWeChat user, EnterpriseWeChatEditCommand command)
        {
            user.UserId = command.UserId;
            user.Name = command.Name;
            user.Phone = command.Phone;
            user.DeptNo = command.DeptNo;
            user.Remark = command.Remark;
            return user;
        }

        /// <summary>
        /// The permissions row of the user, made when it has none yet; returns its Id.
        /// </summary>
        public int CreatePermissions(EditEnterpriseDepartmentCommand command)
        {
            Require(command != null && _users.Get(command.Id) != null, "企业微信用户不存在");
            var permissions = _permissions.Find("EnterpriseWeChatId=@Id", new { command.Id }).FirstOrDefault();
            Record(command);
            return permissions?.Id ?? Convert.ToInt32(_permissions.Insert(new EnterpriseWeChatPermissions { EnterpriseWeChatId = command.Id }));
        }

        public void EnterpriseWeChatDepartmentInsert(int permissionsId, string deptNo)
        {
            _departments.Insert(new EnterpriseWeChatDepartment { EnterpriseWeChatPermissionsId = permissionsId, DeptNo = deptNo });
            Record(new { permissionsId, deptNo }, "EnterpriseWeChatDepartmentInsert");
        }

        public void EnterpriseWeChatDepartmentDelete(int permissionsId, string deptNo)
        {
            _departments.Execute("delete from EnterpriseWeChatDepartment where EnterpriseWeChatPermissionsId=@permissionsId and DeptNo=@deptNo", new { permissionsId, deptNo });
            Record(new { permissionsId, deptNo }, "EnterpriseWeChatDepartmentDelete");
        }
    }
}

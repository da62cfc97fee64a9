/*
 * Keeps the roles of system users and the functions each role grants. Add and Update refuse a
 * blank name, or a name another role already has, before writing. Delete clears the UserRole and
 * RoleFunction rows that point at the role before the role row itself, so no link row is left
 * behind. UpdatePower replaces the whole function set of a role. Each of the four changes ends
 * with a Record call once its writes are done.
 */
using System;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Membership;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class RoleLogic : LogicBase, IRoleLogic
    {
        private readonly IUpdateRepository<Role> _roles;
        private readonly IUpdateRepository<RoleFunction> _roleFunctions;

        public RoleLogic(IUpdateRepository<Role> roles, IUpdateRepository<RoleFunction> roleFunctions)
        {
            _roles = roles;
            _roleFunctions = roleFunctions;
        }

        public void Add(AddRoleCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "角色名称不能为空");
            Require(!_roles.Find("Name=@Name", new { command.Name }).Any(), "角色名称已存在");
            _roles.Insert(new Role { Name = command.Name, Remark = command.Remark, CreateTime = DateTime.Now });
            Record(command);
        }

        public void Update(UpdateRoleCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "角色名称不能为空");
            var role = _roles.Get(command.Id ?? "");
            Require(role != null, "角色不存在");
            // The Id<>@Id clause leaves the role's own row out of the check, so saving a role
            // under its unchanged name is not taken as a clash.
            Require(!_roles.Find("Name=@Name and Id<>@Id", new { command.Name, command.Id }).Any(), "角色名称已存在");
            role.Name = command.Name;
            role.Remark = command.Remark;
            _roles.Update(role);
            Record(command);
        }

        public void Delete(string roleId)
        {
            Require(_roles.Get(roleId) != null, "角色不存在");
            _roles.Execute("delete from UserRole where RoleId=@roleId; delete from RoleFunction where RoleId=@roleId", new { roleId });
            _roles.Delete(roleId);
            Record(roleId, "DeleteRole");
        }

        public void UpdatePower(PowerFunctionCommand command)
        {
            Require(command != null && _roles.Get(command.RoleId ?? "") != null, "角色不存在");
            // The old set is deleted first and the given ids are inserted after it, so the list
            // sent is the full new set. A null FunctionIds leaves the role with no functions, and
            // Distinct turns ["a","a","b"] into two rows.
            _roleFunctions.Execute("delete from RoleFunction where RoleId=@RoleId", new { command.RoleId });
            foreach (var functionId in (command.FunctionIds ?? new System.Collections.Generic.List<string>()).Distinct())
                _roleFunctions.Insert(new RoleFunction { RoleId = command.RoleId, FunctionId = functionId });
            Record(command);
        }
    }
}

using System.Linq;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>
    /// The companies a WeChat user may act for: the given list replaces the stored one.
    /// </summary>
    public class WeChatPermissionsLogic : LogicBase, IWeChatPermissionsLogic
    {
        private readonly IUpdateRepository<WeChatUser> _users;
        private readonly IUpdateRepository<WeChatPermission> _permissions;
        private readonly IUpdateRepository<Company> _companies;

        public WeChatPermissionsLogic(IUpdateRepository<WeChatUser> users, IUpdateRepository<WeChatPermission> permissions, IUpdateRepository<Company> companies)
        {
            _users = users;
            _permissions = permissions;
            _companies = companies;
        }

        public void Update(UpdateWeChatCommand command)
        {
            Require(command != null && _users.Get(command.Id) != null, "微信用户不存在");
            var companyIds = (command.CompanyIds ?? Enumerable.Empty<int>()).Distinct().ToList();
            Require(companyIds.All(id => _companies.Get(id) != null), "单位不存在");
            _permissions.Execute("delete from WeChatPermission where WeChatUserId=@Id", new { command.Id });
            companyIds.ForEach(id => _permissions.Insert(new WeChatPermission { WeChatUserId = command.Id, CompanyId = id }));
            Record(command);
        }
    }
}

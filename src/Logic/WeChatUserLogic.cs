using System.Linq;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WeChatUserLogic : LogicBase, IWeChatUserLogic
    {
        private readonly IUpdateRepository<WeChatUser> _users;
        private readonly IUpdateRepository<WeChatPermission> _permissions;

        public WeChatUserLogic(IUpdateRepository<WeChatUser> users, IUpdateRepository<WeChatPermission> permissions)
        {
            _users = users;
            _permissions = permissions;
        }

        public void Update(UpdateWeChatUserCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name) && !string.IsNullOrWhiteSpace(command.PhoneNumber), "姓名和手机号不能为空");
            var user = _users.Get(command.Id);
            Require(user != null, "微信用户不存在");
            var workUserId = string.IsNullOrWhiteSpace(command.WorkUserId) ? null : command.WorkUserId.Trim();
            Require(workUserId == null || !_users.Find("WorkUserId=@workUserId and Id<>@Id", new { workUserId, command.Id }).Any(), "企业微信用户已绑定其他微信用户");
            user.Name = command.Name;
            user.PhoneNumber = command.PhoneNumber;
            user.UserType = command.UserType;
            user.WorkUserId = workUserId;
            _users.Update(user);
            Record(command);
        }

        public void Delete(int id)
        {
            Require(_users.Get(id) != null, "微信用户不存在");
            _permissions.Execute("delete from WeChatPermission where WeChatUserId=@id", new { id });
            _users.Delete(id);
            Record(id, "DeleteWeChatUser");
        }

        public void UpdateIsInBlackList(WeChatUserUpdateInBlackListCommand command)
        {
            var user = command == null ? null : _users.Get(command.Id);
            Require(user != null, "微信用户不存在");
            user.IsInBlackList = command.IsInBlackList;
            _users.Update(user);
            Record(command);
        }
    }
}

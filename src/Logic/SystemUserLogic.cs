/*
 * Handles console users: password login with tokens, user upkeep with role links, and password
 * changes. Passwords are kept only as Hash of a random per-user salt and the password, so Login
 * and EditPassword recompute that hash to compare. Login inserts a UserToken and returns its Id as
 * Token. VerificationToken turns that token back into the user's details while it is unexpired and
 * the user is enabled. Add and Update share Fill and SaveRoles, both of which take
 * AddSystemUserCommand.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JALNOVO.Common.Data;
using NordeFen.UnattendedWeighing.Entities.Membership;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class SystemUserLogic : LogicBase, ISystemUserLogic
    {
        private readonly IUpdateRepository<SystemUser> _users;
        private readonly IUpdateRepository<UserToken> _tokens;
        private readonly IUpdateRepository<UserRole> _userRoles;

        public SystemUserLogic(IUpdateRepository<SystemUser> users, IUpdateRepository<UserToken> tokens, IUpdateRepository<UserRole> userRoles)
        {
            _users = users;
            _tokens = tokens;
            _userRoles = userRoles;
        }

        /// <summary>
        /// SHA-256 of the user's salt and password, as lower-case hex (db/schema.sql seeds the
        /// first admin the same way).
        /// </summary>
        private static string Hash(string salt, string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)).Select(b => b.ToString("x2")));
        }

        public LoginUserInformation Login(LoginCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.LoginName) && !string.IsNullOrEmpty(command.Password), "请输入用户名和密码");
            var user = _users.Find("LoginName=@LoginName", new { command.LoginName }).FirstOrDefault();
            // An unknown login name and a wrong password get the same refusal. For a null user the
            // && stops before Hash is called.
            Require(user != null && user.PasswordHash == Hash(user.Salt, command.Password), "用户名或密码错误");
            Require(user.IsEnabled, "该用户已停用");
            var token = new UserToken
            {
                UserId = user.Id,
                ExpireTime = DateTime.Now.AddHours(int.Parse(ConfigurationManager.AppSettings["TokenExpireHours"] ?? "12"))
            };
            _tokens.Insert(token);
            Record(command.LoginName, "Login");
            return new LoginUserInformation { UserId = user.Id, LoginName = user.LoginName, UserName = user.UserName, Token = token.Id };
        }

        public void Logout(LogoutCommand command)
        {
            Require(command != null && !string.IsNullOrEmpty(command.Token), "Token不能为空");
            // The token string is used as the row id here, just as in VerificationToken.
            _tokens.Delete(command.Token);
        }

        public LoginUserInformation VerificationToken(VerificationCommand command)
        {
            if (command == null || string.IsNullOrEmpty(command.Token))
                return null;
            var token = _tokens.Get(command.Token);
            // An expired token is treated like a missing one, but it is left in the table.
            if (token == null || token.ExpireTime < DateTime.Now)
                return null;
            var user = _users.Get(token.UserId);
            // A user who is disabled or deleted after logging in makes the token unusable without
            // any token row being removed.
            return user == null || !user.IsEnabled ? null
                : new LoginUserInformation { UserId = user.Id, LoginName = user.LoginName, UserName = user.UserName, Token = token.Id };
        }

        public void Add(AddSystemUserCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.LoginName), "登录名不能为空");
            Require(!string.IsNullOrEmpty(command.Password), "密码不能为空");
            Require(!_users.Find("LoginName=@LoginName", new { command.LoginName }).Any(), "登录名已存在");
            // Each user gets a fresh salt of 32 hex digits from the Guid, so equal passwords give
            // different hashes.
            var user = new SystemUser { Salt = Guid.NewGuid().ToString("N"), CreateTime = DateTime.Now };
            Fill(user, command);
            user.PasswordHash = Hash(user.Salt, command.Password);
            _users.Insert(user);
            SaveRoles(user.Id, command);
            // Only the listed fields go to Record, so the password is never passed to it.
            Record(new { command.LoginName, command.UserName, command.RoleIds }, nameof(AddSystemUserCommand));
        }

        public void Update(UpdateSystemUserCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.LoginName), "登录名不能为空");
            var user = _users.Get(command.Id ?? "");
            Require(user != null, "用户不存在");
            // Id<>@Id leaves this user's own row out of the login name clash check.
            Require(!_users.Find("LoginName=@LoginName and Id<>@Id", new { command.LoginName, command.Id }).Any(), "登录名已存在");
            Fill(user, command);
            _users.Update(user);
            SaveRoles(user.Id, command);
            Record(new { command.Id, command.LoginName, command.UserName, command.IsEnabled, command.RoleIds }, nameof(UpdateSystemUserCommand));
        }

        private static void Fill(SystemUser user, AddSystemUserCommand command)
        {
            user.LoginName = command.LoginName;
            user.UserName = command.UserName;
            user.Phone = command.Phone;
            user.Email = command.Email;
            user.IsEnabled = command.IsEnabled;
            user.Remark = command.Remark;
        }

        private void SaveRoles(string userId, AddSystemUserCommand command)
        {
            // A null RoleIds leaves the user's roles as they are, while an empty list removes them
            // all. Repeated ids give one row each.
            if (command.RoleIds == null)
                return;
            _userRoles.Execute("delete from UserRole where UserId=@userId", new { userId });
            foreach (var roleId in command.RoleIds.Distinct())
                _userRoles.Insert(new UserRole { UserId = userId, RoleId = roleId });
        }

        public void Delete(string userId)
        {
            var user = _users.Get(userId);
            Require(user != null, "用户不存在");
            // Compares the login name with the current login, so the logged-in user cannot delete
            // their own account.
            Require(user.LoginName != CurrentLoginName, "不能删除当前登录的用户");
            // Role links and tokens are removed before the user row, so neither is left pointing
            // at a removed user.
            _userRoles.Execute("delete from UserRole where UserId=@userId", new { userId });
            _tokens.Execute("delete from UserToken where UserId=@userId", new { userId });
            _users.Delete(userId);
            Record(userId, "DeleteSystemUser");
        }

        public string EditPassword(UpdatePasswordCommand command)
        {
            Require(command != null && !string.IsNullOrEmpty(command.NewPassword), "新密码不能为空");
            // Without a UserId the current login's own account is changed; with one, the named
            // user's account is changed.
            var user = string.IsNullOrEmpty(command.UserId)
                ? _users.Find("LoginName=@name", new { name = CurrentLoginName }).FirstOrDefault()
                : _users.Get(command.UserId);
            Require(user != null, "用户不存在");
            // The old password must match in both cases, including when another user is named.
            Require(user.PasswordHash == Hash(user.Salt, command.OldPassword ?? ""), "原密码错误");
            // A new salt is drawn on every change, so the stored hash changes even when the new
            // password equals the old one.
            user.Salt = Guid.NewGuid().ToString("N");
            user.PasswordHash = Hash(user.Salt, command.NewPassword);
            _users.Update(user);
            Record(user.Id, nameof(UpdatePasswordCommand));
            return "密码修改成功";
        }
    }
}

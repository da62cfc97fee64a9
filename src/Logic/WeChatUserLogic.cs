/*
 * Maintains WeChat users, the companies each of them may act for, and web account settings,
 * including an import from an .xlsx sheet. WeChatUserLogic and WebAccountConfigLogic build on
 * TableLogic and use its Stored, Rows, Inserted, Updated and Deleted members for their row work.
 * Permission rows live in their own repository, so deleting a WeChat user clears them with a
 * separate statement. WebAccountConfigLogic's Check and Fill are shared by single adds, edits and
 * the import, so every path trims the account and checks it against stored accounts in the same
 * way.
 */
using System;
using System.IO;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WeChatUserLogic : TableLogic<WeChatUser>, IWeChatUserLogic
    {
        private readonly IUpdateRepository<WeChatPermission> _permissions;

        public WeChatUserLogic(IUpdateRepository<WeChatUser> users, IUpdateRepository<WeChatPermission> permissions) : base(users, "微信用户不存在")
        {
            _permissions = permissions;
        }

        public void Update(UpdateWeChatUserCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name) && !string.IsNullOrWhiteSpace(command.PhoneNumber), "姓名和手机号不能为空");
            var user = Stored(command.Id);
            // A blank WorkUserId is stored as null and any other value is trimmed, so only a real
            // id is checked against other users' bindings.
            var workUserId = string.IsNullOrWhiteSpace(command.WorkUserId) ? null : command.WorkUserId.Trim();
            Require(workUserId == null || !Rows.Find("WorkUserId=@workUserId and Id<>@Id", new { workUserId, command.Id }).Any(), "企业微信用户已绑定其他微信用户");
            // The trimmed id is set after CopyTo, overriding whatever CopyTo put into WorkUserId.
            command.CopyTo(user).WorkUserId = workUserId;
            Updated(user, command);
        }

        public void Delete(int id)
        {
            Deleted(id, "DeleteWeChatUser");
            // The user's permission rows are cleared after the user row has gone through Deleted.
            _permissions.Execute("delete from WeChatPermission where WeChatUserId=@id", new { id });
        }

        public void UpdateIsInBlackList(WeChatUserUpdateInBlackListCommand command) => Updated(command.CopyTo(Stored(command?.Id ?? 0)), command);
    }

    /// <summary>The companies a WeChat user may act for: the given list replaces the stored one.</summary>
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
            // Null means no companies, and duplicates count once, so [3,3,5] gives rows for 3 and
            // 5.
            var companyIds = (command.CompanyIds ?? Enumerable.Empty<int>()).Distinct().ToList();
            // Every company id is checked before the delete, so an unknown company leaves the old
            // permission list in place.
            Require(companyIds.All(id => _companies.Get(id) != null), "单位不存在");
            _permissions.Execute("delete from WeChatPermission where WeChatUserId=@Id", new { command.Id });
            companyIds.ForEach(id => _permissions.Insert(new WeChatPermission { WeChatUserId = command.Id, CompanyId = id }));
            Record(command);
        }
    }

    public class WebAccountConfigLogic : TableLogic<WebAccountConfig>, IWebAccountConfigLogic
    {
        public WebAccountConfigLogic(IUpdateRepository<WebAccountConfig> accounts) : base(accounts, "账号配置不存在") { }

        public void AddWebAccountConfig(AddWebAccountConfigCommand command)
        {
            // A new account passes 0 as its id for the clash check.
            Check(command, 0);
            Inserted(Fill(command), command);
        }

        public void UpdateWebAccountConfig(EditWebAccountConfigCommand command)
        {
            var account = Stored(command?.Id ?? 0);
            Check(command, command.Id);
            Updated(Fill(command, account), command);
        }

        public void DeleteWebAccountConfig(int id) => Deleted(id, "DeleteWebAccountConfig");

        /// <summary>An account for each row of the template; nothing is added when any row is wrong.</summary>
        public void Import(Stream stream, string fileName)
        {
            Require(".xlsx".Equals(Path.GetExtension(fileName ?? ""), StringComparison.OrdinalIgnoreCase), "请上传.xlsx文件");
            // Each row is padded with five empty cells, so even a short row has r[0] to r[4], and
            // any cells past the fifth are ignored. A row holding only an account gets an empty
            // name, phone, company and remark.
            var commands = ExcelHelper.Read(stream).Select(r => r.Concat(Enumerable.Repeat("", 5)).ToArray())
                .Select(r => new AddWebAccountConfigCommand { Account = r[0], Name = r[1], PhoneNumber = r[2], CompanyName = r[3], Remark = r[4] })
                .ToList();
            Require(commands.Any(), "文件中没有数据");
            var repeated = commands.GroupBy(c => c.Account).FirstOrDefault(g => g.Count() > 1);
            // Only the first repeated account found is named in the refusal.
            Require(repeated == null, $"账号{repeated?.Key}在文件中重复");
            commands.ForEach(c => Check(c, 0));
            // Inserts go straight through Rows, and Record is called once for the whole file, with
            // the row count.
            commands.ForEach(c => Rows.Insert(Fill(c)));
            Record(new { fileName, Count = commands.Count }, "ImportWebAccountConfig");
        }

        private void Check(AddWebAccountConfigCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Account), "账号不能为空");
            // The account is trimmed for the lookup, matching the trimmed value Fill stores.
            Require(!Rows.Find("Account=@Account and Id<>@id", new { Account = command.Account.Trim(), id }).Any(), $"账号{command.Account}已存在");
        }

        private static WebAccountConfig Fill(AddWebAccountConfigCommand command, WebAccountConfig account = null)
        {
            // An edit passes the stored row in, so only a new account gets its CreateTime here.
            account = command.CopyTo(account ?? new WebAccountConfig { CreateTime = DateTime.Now });
            account.Account = command.Account.Trim();
            return account;
        }
    }
}

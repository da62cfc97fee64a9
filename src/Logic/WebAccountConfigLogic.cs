using System;
using System.IO;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WebAccountConfigLogic : LogicBase, IWebAccountConfigLogic
    {
        private readonly IUpdateRepository<WebAccountConfig> _accounts;

        public WebAccountConfigLogic(IUpdateRepository<WebAccountConfig> accounts)
        {
            _accounts = accounts;
        }

        public void AddWebAccountConfig(AddWebAccountConfigCommand command)
        {
            Check(command, 0);
            _accounts.Insert(Fill(new WebAccountConfig { CreateTime = DateTime.Now }, command));
            Record(command);
        }

        public void UpdateWebAccountConfig(EditWebAccountConfigCommand command)
        {
            var account = command == null ? null : _accounts.Get(command.Id);
            Require(account != null, "账号配置不存在");
            Check(command, command.Id);
            _accounts.Update(Fill(account, command));
            Record(command);
        }

        public void DeleteWebAccountConfig(int id)
        {
            Require(_accounts.Delete(id) > 0, "账号配置不存在");
            Record(id, "DeleteWebAccountConfig");
        }

        /// <summary>
        /// Adds the rows of a workbook in the template's columns (账号, 姓名, 手机号, 单位名称, 备注);
        /// nothing is added when any row is wrong.
        /// </summary>
        public void Import(Stream stream, string fileName)
        {
            Require(".xlsx".Equals(Path.GetExtension(fileName ?? ""), StringComparison.OrdinalIgnoreCase), "请上传.xlsx文件");
            var commands = ExcelHelper.Read(stream).Select(r => r.Concat(Enumerable.Repeat("", 5)).ToArray())
                .Select(r => new AddWebAccountConfigCommand { Account = r[0], Name = r[1], PhoneNumber = r[2], CompanyName = r[3], Remark = r[4] })
                .ToList();
            Require(commands.Any(), "文件中没有数据");
            var repeated = commands.GroupBy(c => c.Account).FirstOrDefault(g => g.Count() > 1);
            Require(repeated == null, $"账号{repeated?.Key}在文件中重复");
            commands.ForEach(c => Check(c, 0));
            commands.ForEach(c => _accounts.Insert(Fill(new WebAccountConfig { CreateTime = DateTime.Now }, c)));
            Record(new { fileName, Count = commands.Count }, "ImportWebAccountConfig");
        }

        private void Check(AddWebAccountConfigCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Account), "账号不能为空");
            Require(!_accounts.Find("Account=@Account and Id<>@id", new { Account = command.Account.Trim(), id }).Any(), $"账号{command.Account}已存在");
        }

        private static WebAccountConfig Fill(WebAccountConfig account, AddWebAccountConfigCommand command)
        {
            account.Account = command.Account.Trim();
            account.Name = command.Name;
            account.PhoneNumber = command.PhoneNumber;
            account.CompanyName = command.CompanyName;
            account.Remark = command.Remark;
            return account;
        }
    }
}

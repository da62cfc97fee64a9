using System;
using System.IO;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>
    /// Copies the properties of a command onto the entity that have the same name and type.
    /// </summary>
    internal static class CommandCopy
    {
        public static T CopyTo<T>(this object command, T entity)
        {
            foreach (var source in command.GetType().GetProperties())
            {
                var target = typeof(T).GetProperty(source.Name);
                if (target != null && target.CanWrite && target.PropertyType == source.PropertyType)
                    target.SetValue(entity, source.GetValue(command));
            }
            return entity;
        }
    }

    public class CompanyLogic : LogicBase, ICompanyLogic
    {
        private readonly IUpdateRepository<Company> _companies;

        public CompanyLogic(IUpdateRepository<Company> companies)
        {
            _companies = companies;
        }

        public void Add(AddCompanyCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "单位名称不能为空");
            _companies.Insert(command.CopyTo(new Company { CreateTime = DateTime.Now }));
            Record(command);
        }

        public void Update(UpdateCompanyCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "单位名称不能为空");
            var company = _companies.Get(command.Id);
            Require(company != null, "单位不存在");
            _companies.Update(command.CopyTo(company));
            Record(command);
        }

        public void Delete(int id)
        {
            Require(_companies.Delete(id) > 0, "单位不存在");
            Record(id.ToString(), "DeleteCompany");
        }

        /// <summary>
        /// Adds a company for each row of the template (单位名称, 单位编码, 联系人, 联系电话, 地址, 备注);
        /// nothing is added when a row has no name.
        /// </summary>
        public void Import(Stream stream, string fileName)
        {
            var rows = ExcelHelper.Read(stream);
            Require(rows.Count > 0, "导入的文件中没有单位");
            for (var i = 0; i < rows.Count; i++)
                Require(rows[i].Length > 0 && rows[i][0].Length > 0, $"第{i + 2}行单位名称不能为空");
            string Cell(string[] row, int c) => c < row.Length && row[c].Length > 0 ? row[c] : null;
            foreach (var row in rows)
                _companies.Insert(new Company
                {
                    Name = row[0], Code = Cell(row, 1), Contact = Cell(row, 2), Phone = Cell(row, 3),
                    Address = Cell(row, 4), Remark = Cell(row, 5), CreateTime = DateTime.Now
                });
            Record(new { FileName = fileName, Count = rows.Count }, "ImportCompany");
        }
    }

    public class AdmittanceSettingLogic : LogicBase, IAdmittanceSettingLogic
    {
        private readonly IUpdateRepository<AdmittanceSetting> _settings;

        public AdmittanceSettingLogic(IUpdateRepository<AdmittanceSetting> settings)
        {
            _settings = settings;
        }

        private static AdmittanceSetting Check(AddAdmittanceCommand command, AdmittanceSetting setting)
        {
            Require(command?.StartTime != null && command.EndTime != null, "开始时间和结束时间不能为空");
            Require(command.StartTime < command.EndTime, "开始时间必须早于结束时间");
            setting.StartTime = command.StartTime.Value;
            setting.EndTime = command.EndTime.Value;
            setting.Remark = command.Remark;
            return setting;
        }

        public int Add(AddAdmittanceCommand command)
        {
            var id = (int)_settings.Insert(Check(command, new AdmittanceSetting()));
            Record(command);
            return id;
        }

        public void Update(UpdateAdmittanceCommand command)
        {
            var setting = _settings.Get(command?.Id ?? 0);
            Require(setting != null, "禁止进厂时间段不存在");
            _settings.Update(Check(command, setting));
            Record(command);
        }

        public void DeleteById(int id)
        {
            Require(_settings.Delete(id) > 0, "禁止进厂时间段不存在");
            Record(id.ToString(), "DeleteAdmittanceSetting");
        }
    }

    public class SystemParametersLogic : LogicBase, ISystemParametersLogic
    {
        private readonly IUpdateRepository<SystemParameters> _parameters;

        public SystemParametersLogic(IUpdateRepository<SystemParameters> parameters)
        {
            _parameters = parameters;
        }

        public void SaveSystemParameters(SystemParametersCommand command)
        {
            Require(command != null, "系统参数不能为空");
            var saved = _parameters.Find("1=1 order by Id limit 1").FirstOrDefault();
            if (saved == null)
                _parameters.Insert(command.CopyTo(new SystemParameters()));
            else
                _parameters.Update(command.CopyTo(saved));
            Record(command);
        }
    }

    public class WeighingSettingLogic : LogicBase, IWeighingSettingLogic
    {
        private readonly IUpdateRepository<WeighingSetting> _settings;
        private readonly IUpdateRepository<Weighbridge> _weighbridges;

        public WeighingSettingLogic(IUpdateRepository<WeighingSetting> settings, IUpdateRepository<Weighbridge> weighbridges)
        {
            _settings = settings;
            _weighbridges = weighbridges;
        }

        public void SettingWeighing(WeighingSettingCommand command)
        {
            Require(command != null && Enum.IsDefined(typeof(WeighbridgeType), command.Type), "地磅类型不正确");
            var ids = (command.WeighbridgeIds ?? new System.Collections.Generic.List<int>()).Distinct().ToList();
            Require(ids.All(id => _weighbridges.Get(id) != null), "地磅不存在");
            var setting = _settings.Find("Type=@Type", new { command.Type }).FirstOrDefault() ?? new WeighingSetting();
            command.CopyTo(setting);
            setting.WeighbridgeIds = string.Join(",", ids);
            if (setting.Id == 0)
                _settings.Insert(setting);
            else
                _settings.Update(setting);
            Record(command);
        }
    }
}

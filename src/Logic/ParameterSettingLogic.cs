/*
 * Holds the parameter-setting writes: companies with a workbook import, entry-ban periods, the
 * single system-parameters row, and one weighing setting per weighbridge type. The company and
 * period classes build on TableLogic, whose helpers load a row or refuse it with the class's
 * missing message, store the row, and then log the command; the other two classes use their
 * repositories directly. A refused command changes nothing, because rules are checked before
 * writes and a delete is refused only when it removed no row.
 */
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
    /// <summary>The writes of a Logic class over one table: each is recorded; a missing row is refused with the given message.</summary>
    public abstract class TableLogic<T> : LogicBase where T : class
    {
        protected readonly IUpdateRepository<T> Rows;
        private readonly string _missing;

        protected TableLogic(IUpdateRepository<T> rows, string missing)
        {
            Rows = rows;
            _missing = missing;
        }

        protected T Stored(object id)
        {
            var row = Rows.Get(id);
            Require(row != null, _missing);
            return row;
        }

        protected int Inserted(T row, object command)
        {
            // Insert's result is cast to int and returned as the new row's id, and the log entry
            // follows the insert.
            var id = (int)Rows.Insert(row);
            Record(command);
            return id;
        }

        protected void Updated(T row, object command)
        {
            Rows.Update(row);
            Record(command);
        }

        protected void Deleted(int id, string operation)
        {
            // A count of 0 means there was no such row; Record receives the int id and serializes
            // it as JSON, so id 5 is logged as 5.
            Require(Rows.Delete(id) > 0, _missing);
            Record(id, operation);
        }
    }

    public class CompanyLogic : TableLogic<Company>, ICompanyLogic
    {
        public CompanyLogic(IUpdateRepository<Company> companies) : base(companies, "单位不存在") { }

        public void Add(AddCompanyCommand command)
        {
            // For a null command, command?.Name is null and fails this rule, so command can be
            // used safely below.
            Require(!string.IsNullOrWhiteSpace(command?.Name), "单位名称不能为空");
            Inserted(command.CopyTo(new Company { CreateTime = DateTime.Now }), command);
        }

        public void Update(UpdateCompanyCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "单位名称不能为空");
            Updated(command.CopyTo(Stored(command.Id)), command);
        }

        public void Delete(int id) => Deleted(id, "DeleteCompany");

        /// <summary>A company for each row of the template; nothing is added when a row has no name.</summary>
        public void Import(Stream stream, string fileName)
        {
            // Each row is padded with six empty cells, and empty cells become null, so the six
            // columns always exist: a row X, empty, Y reads as X, null, Y followed by nulls.
            var rows = ExcelHelper.Read(stream).Select(r => r.Concat(Enumerable.Repeat("", 6)).Select(c => c.Length > 0 ? c : null).ToArray()).ToList();
            Require(rows.Count > 0, "导入的文件中没有单位");
            // Every name is checked before any insert, so a single nameless row leaves the whole
            // file unimported; row numbers count the first row read as row 2.
            for (var i = 0; i < rows.Count; i++)
                Require(rows[i][0] != null, $"第{i + 2}行单位名称不能为空");
            foreach (var r in rows)
                Rows.Insert(new Company { Name = r[0], Code = r[1], Contact = r[2], Phone = r[3], Address = r[4], Remark = r[5], CreateTime = DateTime.Now });
            Record(new { FileName = fileName, Count = rows.Count }, "ImportCompany");
        }
    }

    public class AdmittanceSettingLogic : TableLogic<AdmittanceSetting>, IAdmittanceSettingLogic
    {
        public AdmittanceSettingLogic(IUpdateRepository<AdmittanceSetting> settings) : base(settings, "禁止进厂时间段不存在") { }

        private static AdmittanceSetting Check(AddAdmittanceCommand command, AdmittanceSetting setting)
        {
            Require(command?.StartTime != null && command.EndTime != null, "开始时间和结束时间不能为空");
            // The start must be strictly earlier than the end, so 08:00 to 08:00 is refused.
            Require(command.StartTime < command.EndTime, "开始时间必须早于结束时间");
            // CopyTo copies only properties of identical type, so the times are assigned by hand
            // from the command's nullable values.
            command.CopyTo(setting).StartTime = command.StartTime.Value;
            setting.EndTime = command.EndTime.Value;
            return setting;
        }

        public int Add(AddAdmittanceCommand command) => Inserted(Check(command, new AdmittanceSetting()), command);

        /// <summary>
        /// Stored runs first because it is an argument, so an unknown id is refused before the
        /// times are checked; a null command looks up id 0.
        /// </summary>
        public void Update(UpdateAdmittanceCommand command) => Updated(Check(command, Stored(command?.Id ?? 0)), command);

        public void DeleteById(int id) => Deleted(id, "DeleteAdmittanceSetting");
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
            // The lowest-id row is the one kept: the first save inserts it, and later saves update
            // it.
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
            // A missing list counts as empty and repeated ids are dropped, so ids 3, 3, 5 are
            // stored as "3,5" two lines below.
            var ids = (command.WeighbridgeIds ?? Enumerable.Empty<int>()).Distinct().ToList();
            // An empty list passes, because All returns true when there are no elements.
            Require(ids.All(id => _weighbridges.Get(id) != null), "地磅不存在");
            // The setting is found by its type, so a type's setting is updated in place rather
            // than added again.
            var setting = command.CopyTo(_settings.Find("Type=@Type", new { command.Type }).FirstOrDefault() ?? new WeighingSetting());
            setting.WeighbridgeIds = string.Join(",", ids);
            // Id 0 marks a setting that is not yet stored, which is the state of a new
            // WeighingSetting.
            if (setting.Id == 0)
                _settings.Insert(setting);
            else
                _settings.Update(setting);
            Record(command);
        }
    }
}

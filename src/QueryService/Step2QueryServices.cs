using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.DTO.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class CompanyQueryService : QueryServiceBase, ICompanyQueryService
    {
        /// <summary>The columns of the import template, and of the export.</summary>
        private static readonly string[] Headers = { "单位名称", "单位编码", "联系人", "联系电话", "地址", "备注" };
        private const string Select = "select Id, Name, Code, Contact, Phone, Address, Remark, CreateTime from Company";

        public CompanyPaginationViewModel GetCompanyByPage(CompanyByPageDto dto)
        {
            dto = dto ?? new CompanyByPageDto();
            return Page<CompanyPaginationViewModel, CompanyViewModel>(Select + @"
                where (@Name is null or Name like concat('%',@Name,'%')) and (@Code is null or Code like concat('%',@Code,'%'))",
                dto, dto);
        }

        public CompanyViewModel GetById(int id)
        {
            return QueryFirst<CompanyViewModel>(Select + " where Id=@id", new { id });
        }

        public List<DropDownForMultipleChoiceViewModel> GetCompanysForWeChat()
        {
            return Query<DropDownForMultipleChoiceViewModel>("select Id, Name from Company order by Name, Id");
        }

        public MemoryStream GetExcel()
        {
            return ExcelHelper.Write(Headers, Query<CompanyViewModel>(Select + " order by Id")
                .Select(c => new object[] { c.Name, c.Code, c.Contact, c.Phone, c.Address, c.Remark }));
        }

        public MemoryStream GetTemplate()
        {
            return ExcelHelper.Write(Headers);
        }
    }

    public class AdmittanceSettingQueryService : QueryServiceBase, IAdmittanceSettingQueryService
    {
        private const string Select = "select Id, StartTime, EndTime, Remark from AdmittanceSetting";

        public IList<AdmissionTimePeriodViewModel> GetAllAdmissionTimePeriods()
        {
            return Query<AdmissionTimePeriodViewModel>(Select + " order by StartTime, Id");
        }

        public AdmissionTimePeriodViewModel GetAdmissionTimePeriodsById(int id)
        {
            return QueryFirst<AdmissionTimePeriodViewModel>(Select + " where Id=@id", new { id });
        }
    }

    public class SystemParametersQueryService : QueryServiceBase, ISystemParametersQueryService
    {
        /// <summary>What was saved last, or all empty before the first save.</summary>
        public SystemParametersViewModel GetSystemParameters()
        {
            return QueryFirst<SystemParametersViewModel>("select * from SystemParameters order by Id limit 1") ?? new SystemParametersViewModel();
        }
    }

    public class WeighingSettingQueryService : QueryServiceBase, IWeighingSettingQueryService
    {
        /// <summary>The weighbridges set for a type that still exist.</summary>
        private const string ForType = @"select w.Id, w.Name from Weighbridge w
            join WeighingSetting s on find_in_set(w.Id, s.WeighbridgeIds) where s.Type=@type order by w.Id";
        private readonly IDropDownQueryService _dropDown;

        public WeighingSettingQueryService(IDropDownQueryService dropDown)
        {
            _dropDown = dropDown;
        }

        /// <summary>
        /// Each weighbridge type (or the one asked for) with the weighbridges set for it.
        /// </summary>
        public IList<WeighingSettingPageViewModel> GetAllWeighbridgeTypeForSetting(WeighbridgeType? type)
        {
            return _dropDown.GetListOfEnum<WeighbridgeType>(false)
                .Where(t => type == null || t.Id == ((int)type).ToString())
                .Select(t => new WeighingSettingPageViewModel
                {
                    Type = (WeighbridgeType)int.Parse(t.Id),
                    TypeName = t.Name,
                    Weighbridges = Query<WeighbridgeForSelectViewModel>(ForType, new { type = int.Parse(t.Id) })
                }).ToList();
        }

        /// <summary>
        /// The saved setting of a type; a type never set has no weighbridges and nothing asked;
        /// a deleted weighbridge is left out.
        /// </summary>
        public WeighingSettingViewModel GetWeighbridgeSettingByType(WeighbridgeType type)
        {
            var setting = QueryFirst<Entities.ParameterSettingManagement.WeighingSetting>("select * from WeighingSetting where Type=@type", new { type });
            return new WeighingSettingViewModel
            {
                Type = type,
                WeighbridgeIds = Query<int>(ForType.Replace("w.Id, w.Name", "w.Id"), new { type }),
                IsCheckRadiation = setting?.IsCheckRadiation ?? false,
                IsNeedSignature = setting?.IsNeedSignature ?? false,
                IsPrint = setting?.IsPrint ?? false,
                MaxWeight = setting?.MaxWeight
            };
        }
    }

    public class WeighbridgeManagementQueryService : QueryServiceBase, IWeighbridgeManagementQueryService
    {
        private const string Select = @"select w.Id, w.Name, w.Code, w.Location, d.Name LocationName, w.ConnectionType, w.RemoteHostAddress,
            w.Port, w.IsUsing, w.Remark, w.CreateTime from Weighbridge w
            left join DictionaryItem d on d.DictType='WeighbridgeLocation' and d.Code=w.Location";
        private const string SelectEquipment = @"select e.Id, e.WeighbridgeId, w.Name WeighbridgeName, e.Name, e.DeviceType, e.RemoteHostAddress,
            e.Port, e.Remark from WeighbridgeEquipment e left join Weighbridge w on w.Id=e.WeighbridgeId";

        public PagedCollection<WeighbridgePageViewModel> GetWeighbridgeByPage(WeighbridgeByPageDto dto)
        {
            return Page<WeighbridgePaginationViewModel, WeighbridgePageViewModel>(Select + @"
                where (@Name is null or w.Name like concat('%',@Name,'%')) and (@Location is null or w.Location=@Location)", dto, dto);
        }

        public WeighbridgeViewModel GetWeighbridgeById(int id)
        {
            return QueryFirst<WeighbridgeViewModel>(Select + " where w.Id=@id", new { id });
        }

        public IList<WeighbridgeEquipmentPageViewModel> GetEquipmentByWeighbridgeId(int weighbridgeId)
        {
            return Query<WeighbridgeEquipmentPageViewModel>(SelectEquipment + " where e.WeighbridgeId=@weighbridgeId order by e.Id", new { weighbridgeId });
        }

        public WeighbridgeEquipmentPageViewModel GetEquipmentById(int id)
        {
            return QueryFirst<WeighbridgeEquipmentPageViewModel>(SelectEquipment + " where e.Id=@id", new { id });
        }

        public IList<WeighbridgeForSelectViewModel> QueryAllWeighbridge()
        {
            return Query<WeighbridgeForSelectViewModel>("select Id, Name from Weighbridge order by Id");
        }
    }

    public class PrinterManagementQueryService : QueryServiceBase, IPrinterManagementQueryService
    {
        private const string Select = @"select p.Id, p.Name, p.WeighbridgeId, w.Name WeighbridgeName, p.RemoteHostAddress, p.Port, p.Remark
            from Printer p left join Weighbridge w on w.Id=p.WeighbridgeId";

        public IList<PrinterViewModel> GetAllPrinter(string name)
        {
            return Query<PrinterViewModel>(Select + " where (@name is null or p.Name like concat('%',@name,'%')) order by p.Id", new { name });
        }

        public PrinterViewModel GetPrinterById(int id)
        {
            return QueryFirst<PrinterViewModel>(Select + " where p.Id=@id", new { id });
        }
    }

    public class RadiationProductQueryService : QueryServiceBase, IRadiationProductQueryService
    {
        public RadiationProductPaginationViewModel GetByPage(RadiationProductDto dto)
        {
            dto = dto ?? new RadiationProductDto();
            return Page<RadiationProductPaginationViewModel, RadiationProductViewModel>(
                @"select Id, ProductCode, ProductName, Remark, CreateTime from RadiationProduct
                where (@ProductName is null or ProductName like concat('%',@ProductName,'%'))", dto, dto);
        }
    }
}

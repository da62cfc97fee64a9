/*
 * Reads the site settings pages: companies, admission periods, system parameters, weighing
 * settings per weighbridge type, weighbridges with their equipment, printers and radiation
 * products. Each service runs selects through the base helpers. The paged ones go through Page,
 * with the DTO serving as both SQL parameters and paging input, and default to Id descending.
 * Weighing settings store their weighbridges as a comma list, so their readers join by
 * find_in_set, which drops Ids that match no weighbridge.
 */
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
        /// <summary>
        /// Selecting every column lets Page order by any CompanyViewModel property that is a
        /// column.
        /// </summary>
        private const string Select = "select * from Company";

        public CompanyPaginationViewModel GetCompanyByPage(CompanyByPageDto dto)
        {
            // A null DTO leaves both filters null, so every company is paged.
            dto = dto ?? new CompanyByPageDto();
            return Page<CompanyPaginationViewModel, CompanyViewModel>(Select + @"
                where (@Name is null or Name like concat('%',@Name,'%')) and (@Code is null or Code like concat('%',@Code,'%'))",
                dto, dto);
        }

        /// <summary>
        /// Returns null when no company has this Id.
        /// </summary>
        public CompanyViewModel GetById(int id)
            => QueryFirst<CompanyViewModel>(Select + " where Id=@id", new { id });

        /// <summary>
        /// Ordered by name, with Id breaking ties between equal names.
        /// </summary>
        public List<DropDownForMultipleChoiceViewModel> GetCompanysForWeChat()
            => Query<DropDownForMultipleChoiceViewModel>("select Id, Name from Company order by Name, Id");

        /// <summary>
        /// Row fields follow the order of Headers, so the export and the import template share one
        /// layout.
        /// </summary>
        public MemoryStream GetExcel()
            => ExcelHelper.Write(Headers, Query<CompanyViewModel>(Select + " order by Id")
                .Select(c => new object[] { c.Name, c.Code, c.Contact, c.Phone, c.Address, c.Remark }));

        /// <summary>
        /// Returns a sheet with the header row only and no data rows.
        /// </summary>
        public MemoryStream GetTemplate()
            => ExcelHelper.Write(Headers);
    }

    public class AdmittanceSettingQueryService : QueryServiceBase, IAdmittanceSettingQueryService
    {
        /// <summary>
        /// Ordered by start time, with Id breaking ties.
        /// </summary>
        public IList<AdmissionTimePeriodViewModel> GetAllAdmissionTimePeriods()
            => Query<AdmissionTimePeriodViewModel>("select * from AdmittanceSetting order by StartTime, Id");

        /// <summary>
        /// Returns null for an unknown Id.
        /// </summary>
        public AdmissionTimePeriodViewModel GetAdmissionTimePeriodsById(int id)
            => QueryFirst<AdmissionTimePeriodViewModel>("select * from AdmittanceSetting where Id=@id", new { id });
    }

    public class SystemParametersQueryService : QueryServiceBase, ISystemParametersQueryService
    {
        /// <summary>What was saved last, or all empty before the first save.</summary>
        public SystemParametersViewModel GetSystemParameters()
            => QueryFirst<SystemParametersViewModel>("select * from SystemParameters order by Id limit 1") ?? new SystemParametersViewModel();
    }

    public class WeighingSettingQueryService : QueryServiceBase, IWeighingSettingQueryService
    {
        /// <summary>The weighbridges set for a type that still exist.</summary>
        private const string ForType = @"select w.Id, w.Name from Weighbridge w
            join WeighingSetting s on find_in_set(w.Id, s.WeighbridgeIds) where s.Type=@type order by w.Id";
        /// <summary>
        /// Source of the weighbridge types and their display names, through GetListOfEnum.
        /// </summary>
        private readonly IDropDownQueryService _dropDown;

        public WeighingSettingQueryService(IDropDownQueryService dropDown)
        {
            _dropDown = dropDown;
        }

        /// <summary>Each weighbridge type (or the one asked for) with the weighbridges set for it.</summary>
        public IList<WeighingSettingPageViewModel> GetAllWeighbridgeTypeForSetting(WeighbridgeType? type)
            => _dropDown.GetListOfEnum<WeighbridgeType>(false)
                .Where(t => type == null || t.Id == ((int)type).ToString())
                .Select(t => new WeighingSettingPageViewModel
                {
                    Type = (WeighbridgeType)int.Parse(t.Id),
                    TypeName = t.Name,
                    Weighbridges = Query<WeighbridgeForSelectViewModel>(ForType, new { type = int.Parse(t.Id) })
                }).ToList();

        /// <summary>A type never set has no weighbridges and nothing asked; a deleted weighbridge is left out.</summary>
        public WeighingSettingViewModel GetWeighbridgeSettingByType(WeighbridgeType type)
        {
            // Reads the stored flags and maximum weight. A type with no row gets a new model that
            // holds only the type.
            var setting = QueryFirst<WeighingSettingViewModel>("select Type, IsCheckRadiation, IsNeedSignature, IsPrint, MaxWeight from WeighingSetting where Type=@type", new { type })
                ?? new WeighingSettingViewModel { Type = type };
            // Reuses ForType with only the Id column, so the ids come from the same join and order
            // as the weighbridge lists.
            setting.WeighbridgeIds = Query<int>(ForType.Replace("w.Id, w.Name", "w.Id"), new { type });
            return setting;
        }
    }

    public class WeighbridgeManagementQueryService : QueryServiceBase, IWeighbridgeManagementQueryService
    {
        /// <summary>
        /// Location names come from dictionary items of type WeighbridgeLocation; an unmatched code
        /// leaves LocationName null.
        /// </summary>
        private const string Select = @"select w.*, d.Name LocationName from Weighbridge w left join DictionaryItem d on d.DictType='WeighbridgeLocation' and d.Code=w.Location";
        /// <summary>
        /// Each equipment row carries its weighbridge's name, or null when that weighbridge is
        /// absent.
        /// </summary>
        private const string SelectEquipment = "select e.*, w.Name WeighbridgeName from WeighbridgeEquipment e left join Weighbridge w on w.Id=e.WeighbridgeId";

        /// <summary>
        /// Location must match exactly, while Name may match anywhere in the value.
        /// </summary>
        public PagedCollection<WeighbridgePageViewModel> GetWeighbridgeByPage(WeighbridgeByPageDto dto)
            => Page<WeighbridgePaginationViewModel, WeighbridgePageViewModel>(Select + @"
                where (@Name is null or w.Name like concat('%',@Name,'%')) and (@Location is null or w.Location=@Location)", dto, dto);

        /// <summary>
        /// Returns null for an unknown Id.
        /// </summary>
        public WeighbridgeViewModel GetWeighbridgeById(int id)
            => QueryFirst<WeighbridgeViewModel>(Select + " where w.Id=@id", new { id });

        /// <summary>
        /// Returns the equipment of one weighbridge in Id order; a weighbridge with no equipment
        /// gives an empty list.
        /// </summary>
        public IList<WeighbridgeEquipmentPageViewModel> GetEquipmentByWeighbridgeId(int weighbridgeId)
            => Query<WeighbridgeEquipmentPageViewModel>(SelectEquipment + " where e.WeighbridgeId=@weighbridgeId order by e.Id", new { weighbridgeId });

        public WeighbridgeEquipmentPageViewModel GetEquipmentById(int id)
            => QueryFirst<WeighbridgeEquipmentPageViewModel>(SelectEquipment + " where e.Id=@id", new { id });

        /// <summary>
        /// Returns the Id and name of each weighbridge in Id order, for the report drop-down
        /// extension among others.
        /// </summary>
        public IList<WeighbridgeForSelectViewModel> QueryAllWeighbridge()
            => Query<WeighbridgeForSelectViewModel>("select Id, Name from Weighbridge order by Id");
    }

    public class PrinterManagementQueryService : QueryServiceBase, IPrinterManagementQueryService
    {
        private const string Select = "select p.*, w.Name WeighbridgeName from Printer p left join Weighbridge w on w.Id=p.WeighbridgeId";

        /// <summary>
        /// A null name lists every printer in Id order.
        /// </summary>
        public IList<PrinterViewModel> GetAllPrinter(string name)
            => Query<PrinterViewModel>(Select + " where (@name is null or p.Name like concat('%',@name,'%')) order by p.Id", new { name });

        public PrinterViewModel GetPrinterById(int id)
            => QueryFirst<PrinterViewModel>(Select + " where p.Id=@id", new { id });
    }

    public class RadiationProductQueryService : QueryServiceBase, IRadiationProductQueryService
    {
        public RadiationProductPaginationViewModel GetByPage(RadiationProductDto dto)
        {
            // A null DTO pages every product.
            dto = dto ?? new RadiationProductDto();
            return Page<RadiationProductPaginationViewModel, RadiationProductViewModel>(
                @"select * from RadiationProduct where (@ProductName is null or ProductName like concat('%',@ProductName,'%'))", dto, dto);
        }
    }
}

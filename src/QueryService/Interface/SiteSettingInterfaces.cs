/*
 * Contracts for site settings: companies, admission time periods, system parameters and weighing
 * settings per weighbridge type, and also weighbridge, printer and radiation product management.
 * Several return a MemoryStream for Excel export or template download.
 */
using System.Collections.Generic;
using System.IO;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.DTO.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement
{
    public interface ICompanyQueryService
    {
        CompanyPaginationViewModel GetCompanyByPage(CompanyByPageDto dto);
        CompanyViewModel GetById(int id);
        List<DropDownForMultipleChoiceViewModel> GetCompanysForWeChat();
        /// <summary>
        /// Takes no filter, unlike the DTO-based exports elsewhere.
        /// </summary>
        MemoryStream GetExcel();
        /// <summary>
        /// A second stream method with no argument, alongside GetExcel.
        /// </summary>
        MemoryStream GetTemplate();
    }

    public interface IAdmittanceSettingQueryService
    {
        IList<AdmissionTimePeriodViewModel> GetAllAdmissionTimePeriods();
        AdmissionTimePeriodViewModel GetAdmissionTimePeriodsById(int id);
    }

    public interface ISystemParametersQueryService
    {
        SystemParametersViewModel GetSystemParameters();
    }

    public interface IWeighingSettingQueryService
    {
        /// <summary>
        /// The weighbridge type is nullable, so a call can pass no type.
        /// </summary>
        IList<WeighingSettingPageViewModel> GetAllWeighbridgeTypeForSetting(WeighbridgeType? type);
        /// <summary>
        /// Here the type is required, and a single settings model is returned.
        /// </summary>
        WeighingSettingViewModel GetWeighbridgeSettingByType(WeighbridgeType type);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement
{
    public interface IWeighbridgeManagementQueryService
    {
        /// <summary>
        /// Paged weighbridges come back as a PagedCollection, not as a pagination view model.
        /// </summary>
        PagedCollection<WeighbridgePageViewModel> GetWeighbridgeByPage(WeighbridgeByPageDto dto);
        WeighbridgeViewModel GetWeighbridgeById(int id);
        IList<WeighbridgeEquipmentPageViewModel> GetEquipmentByWeighbridgeId(int weighbridgeId);
        WeighbridgeEquipmentPageViewModel GetEquipmentById(int id);
        IList<WeighbridgeForSelectViewModel> QueryAllWeighbridge();
    }

    public interface IPrinterManagementQueryService
    {
        /// <summary>
        /// Printers are looked up by name, with no paging.
        /// </summary>
        IList<PrinterViewModel> GetAllPrinter(string name);
        PrinterViewModel GetPrinterById(int id);
    }

    public interface IRadiationProductQueryService
    {
        RadiationProductPaginationViewModel GetByPage(RadiationProductDto dto);
    }
}

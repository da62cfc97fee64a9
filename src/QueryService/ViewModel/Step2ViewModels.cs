using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class CompanyViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class CompanyPaginationViewModel : PagedCollection<CompanyViewModel>
    {
    }

    /// <summary>An item of a multiple-choice list</summary>
    public class DropDownForMultipleChoiceViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AdmissionTimePeriodViewModel
    {
        public int Id { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string Remark { get; set; }
    }

    public class SystemParametersViewModel
    {
        public string SiteName { get; set; }
        public int TareValidDays { get; set; }
        public int WeighingIntervalMinutes { get; set; }
        public int QueueCallCount { get; set; }
        public int EntryValidHours { get; set; }
    }

    public class WeighingSettingPageViewModel
    {
        public WeighbridgeType Type { get; set; }
        public string TypeName { get; set; }
        public List<WeighbridgeForSelectViewModel> Weighbridges { get; set; }
    }

    public class WeighingSettingViewModel
    {
        public WeighbridgeType Type { get; set; }
        public List<int> WeighbridgeIds { get; set; }
        public bool IsCheckRadiation { get; set; }
        public bool IsNeedSignature { get; set; }
        public bool IsPrint { get; set; }
        public decimal? MaxWeight { get; set; }
    }

    public class WeighbridgeForSelectViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class WeighbridgePageViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Location { get; set; }
        public string LocationName { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public bool IsUsing { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class WeighbridgeViewModel : WeighbridgePageViewModel
    {
    }

    public class WeighbridgePaginationViewModel : PagedCollection<WeighbridgePageViewModel>
    {
    }

    public class WeighbridgeEquipmentPageViewModel
    {
        public int Id { get; set; }
        public int WeighbridgeId { get; set; }
        public string WeighbridgeName { get; set; }
        public string Name { get; set; }
        public string DeviceType { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class PrinterViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? WeighbridgeId { get; set; }
        public string WeighbridgeName { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class RadiationProductViewModel
    {
        public int Id { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class RadiationProductPaginationViewModel : PagedCollection<RadiationProductViewModel>
    {
    }
}

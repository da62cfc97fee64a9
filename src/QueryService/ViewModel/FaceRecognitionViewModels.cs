using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class EntryApplicationViewModel
    {
        public int Id { get; set; }
        public string AggregateRootId { get; set; }
        public int? WeChatUserId { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string EntryType { get; set; }
        public string EntryGate { get; set; }
        public string EntryGateName { get; set; }
        public DateTime EntryDate { get; set; }
        public string EntryPeriod { get; set; }
        public int Days { get; set; }
        public string Reason { get; set; }
        public string DriverNames { get; set; }
        public string PlateNos { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class EntryApplicationPaginationViewModel : PagedCollection<EntryApplicationViewModel>
    {
    }

    /// <summary>An application with its drivers and plates.</summary>
    public class EntryApplicationMergeDataViewModel : EntryApplicationViewModel
    {
        public List<DriverPageViewModel> Drivers { get; set; }
        public List<PlatePageViewModel> Plates { get; set; }
    }

    public class EquipmentViewModel
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public EntranceAndExit EntranceAndExit { get; set; }
        public string BelongingGate { get; set; }
        public string BelongingGateName { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public int? LaneId { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class EquipmentPaginationViewModel : PagedCollection<EquipmentViewModel>
    {
    }

    public class LaneDropDownViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A device and the send state of one face picture on it.</summary>
    public class EquipmentForFaceLibraryViewModel
    {
        public int FaceEquipmentId { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string RemoteHostAddress { get; set; }
        public FaceSendStatus FaceSendStatus { get; set; }
        public DateTime? UpdateTime { get; set; }
    }

    public class FaceLibraryViewModel
    {
        public int Id { get; set; }
        public int WeChatUserId { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string FacePicture { get; set; }
        public VerificationStatus VerificationStatus { get; set; }
        public FaceSendStatus FaceSendStatus { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class FaceLibraryPaginationViewModel : PagedCollection<FaceLibraryViewModel>
    {
    }

    /// <summary>A stored picture: its name and its bytes as base64.</summary>
    public class PictureViewModel
    {
        public string Name { get; set; }
        public string Picture { get; set; }
    }

    public class UserWhitelistViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class UserWhitelistPaginationViewModel : PagedCollection<UserWhitelistViewModel>
    {
    }

    public class AccessControlRecordViewModel
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string EquipmentName { get; set; }
        public string BelongingGate { get; set; }
        public EntranceAndExit? EntranceAndExit { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime RecordDate { get; set; }
        public string RemoteHostAddress { get; set; }
        public string Picture { get; set; }
    }

    public class AccessControlRecordPaginationViewModel : PagedCollection<AccessControlRecordViewModel>
    {
    }

    public class AttendanceRecordViewModel
    {
        public string Id { get; set; }
        public string EmployeeNo { get; set; }
        public string EmployeeName { get; set; }
        public AttendanceType AttendanceType { get; set; }
        public DataSource DataSource { get; set; }
        public DateTime AttendanceTime { get; set; }
        public string DeviceId { get; set; }
        public string Remark { get; set; }
        public bool IsSynced { get; set; }
        public DateTime? SyncTime { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class AttendanceRecordPaginationViewModel : PagedCollection<AttendanceRecordViewModel>
    {
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin
{
    public class DriverPageViewModel
    {
        public int Id { get; set; }
        public int EntryApplicationId { get; set; }
        public string DriverName { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
        public FaceSendStatus FaceSendStatus { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
    }

    public class PlatePageViewModel
    {
        public int Id { get; set; }
        public int EntryApplicationId { get; set; }
        public string PlateNo { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb
{
    /// <summary>An entry gate (dictionary type EntryGate).</summary>
    public class EntryGateViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>An entry period (dictionary type EntryPeriod) and how many applications of the date hold it.</summary>
    public class EntryPeriodViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int ApplicationCount { get; set; }
    }
}

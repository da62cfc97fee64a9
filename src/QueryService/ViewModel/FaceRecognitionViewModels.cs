/*
 * Declares the data shapes for face recognition: entry applications, equipment, face pictures,
 * white lists, and access and attendance records. Most of them extend an entity type with a few
 * extra fields. Each type whose name ends in Pagination only fixes the item type of
 * PagedCollection. The file spans three namespaces, so EntryApplicationMergeDataViewModel reaches
 * DriverPageViewModel and PlatePageViewModel through the Weixin import.
 */
using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class EntryApplicationViewModel : EntryApplication
    {
        public string EntryGateName { get; set; }
        public string DriverNames { get; set; }
        public string PlateNos { get; set; }
    }

    /// <summary>
    /// Adds no members. It exists only as a named closed type of PagedCollection over
    /// EntryApplicationViewModel.
    /// </summary>
    public class EntryApplicationPaginationViewModel : PagedCollection<EntryApplicationViewModel>
    {
    }

    /// <summary>
    /// Inherits EntryGateName, DriverNames and PlateNos as strings and adds Drivers and Plates as
    /// lists. The lists have no initializer, so they are null until a caller assigns them.
    /// </summary>
    public class EntryApplicationMergeDataViewModel : EntryApplicationViewModel
    {
        public List<DriverPageViewModel> Drivers { get; set; }
        public List<PlatePageViewModel> Plates { get; set; }
    }

    public class EquipmentViewModel : FaceEquipment
    {
        public string BelongingGateName { get; set; }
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

    public class FaceLibraryViewModel : FaceLibrary
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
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

    public class UserWhitelistViewModel : UserWhitelist
    {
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
        /// <summary>
        /// Nullable here, unlike Direction on LaneRecordViewModel, so a record may carry no
        /// direction. The property shares its enum's name, which C# allows.
        /// </summary>
        public EntranceAndExit? EntranceAndExit { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime RecordDate { get; set; }
        public string RemoteHostAddress { get; set; }
        public string Picture { get; set; }
    }

    public class AccessControlRecordPaginationViewModel : PagedCollection<AccessControlRecordViewModel>
    {
    }

    public class AttendanceRecordViewModel : AttendanceRecord
    {
    }

    public class AttendanceRecordPaginationViewModel : PagedCollection<AttendanceRecordViewModel>
    {
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin
{
    /// <summary>
    /// Declared in the Weixin namespace yet used by EntryApplicationMergeDataViewModel above. It
    /// adds a company Id and CompanyName to the fields of EntryApplicationDriver.
    /// </summary>
    public class DriverPageViewModel : EntryApplicationDriver
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
    }

    public class PlatePageViewModel : EntryApplicationPlate
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb
{
    public class EntryGateViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class EntryPeriodViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// An int, so it reads 0 when never set.
        /// </summary>
        public int ApplicationCount { get; set; }
    }
}

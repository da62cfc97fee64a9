/*
 * Holds the paging filters for entry applications, face equipment, the face library, the user
 * whitelist, access-control records and docking attendance. Each class inherits its paging from
 * PageDtoBase. Enum, bool and DateTime filters are nullable so that any of them can be left unset.
 * Text filters are plain strings.
 */
using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    public class EntryApplicationByPageDto : PageDtoBase
    {
        public string CompanyName { get; set; }
        public string DriverName { get; set; }
        public string IdNumber { get; set; }
        public string PlateNo { get; set; }
        public string EntryGate { get; set; }
        /// <summary>
        /// The two dates are independent, so a range may be open at either end.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement
{
    public class FaceEquipmentDto : PageDtoBase
    {
        public string Name { get; set; }
        public EquipmentType? EquipmentType { get; set; }
        public string BelongingGate { get; set; }
    }

    public class FaceLibraryPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public VerificationStatus? VerificationStatus { get; set; }
        public FaceSendStatus? FaceSendStatus { get; set; }
    }

    public class UserWhitelistPageDto : PageDtoBase
    {
        public string Name { get; set; }
        public string IdNumber { get; set; }
        public string CompanyName { get; set; }
    }

    public class AccessControlRecordPageDto : PageDtoBase
    {
        public string EmployeeNo { get; set; }
        public string EquipmentName { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.DTO.DockingAttendance
{
    public class AttendanceRecordByPageDto : PageDtoBase
    {
        public string EmployeeNo { get; set; }
        public string EmployeeName { get; set; }
        public AttendanceType? AttendanceType { get; set; }
        public DataSource? DataSource { get; set; }
        /// <summary>
        /// Nullable, so this filter has three states: synced, not synced, or unset.
        /// </summary>
        public bool? IsSynced { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement
{
    /// <summary>
    /// A driver's application to enter the plant (from the WeChat side); its drivers and plates are rows of their own.
    /// </summary>
    public class EntryApplication
    {
        public int Id { get; set; }
        public string AggregateRootId { get; set; }
        public int? WeChatUserId { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string EntryType { get; set; }
        public string EntryGate { get; set; }
        public DateTime EntryDate { get; set; }
        public string EntryPeriod { get; set; }
        public int Days { get; set; }
        public string Reason { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class EntryApplicationDriver
    {
        public int Id { get; set; }
        public int EntryApplicationId { get; set; }
        public string DriverName { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
        /// <summary>Whether the driver's information has reached the face devices (the terminals read and set it).</summary>
        public FaceSendStatus FaceSendStatus { get; set; }
    }

    public class EntryApplicationPlate
    {
        public int Id { get; set; }
        public int EntryApplicationId { get; set; }
        public string PlateNo { get; set; }
    }

    /// <summary>
    /// A face-recognition device (gate, attendance machine). Nothing connects to it: LaneId and the send
    /// states are what the on-site terminal reads.
    /// </summary>
    public class FaceEquipment
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public EntranceAndExit EntranceAndExit { get; set; }
        public string BelongingGate { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public int? LaneId { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class FaceLibrary
    {
        public int Id { get; set; }
        public int WeChatUserId { get; set; }
        public string FacePicture { get; set; }
        public VerificationStatus VerificationStatus { get; set; }
        public FaceSendStatus FaceSendStatus { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>The send state of one face picture on one device.</summary>
    public class FaceSend
    {
        public int Id { get; set; }
        public int FaceLibraryId { get; set; }
        public int FaceEquipmentId { get; set; }
        public FaceSendStatus FaceSendStatus { get; set; }
        public DateTime UpdateTime { get; set; }
    }

    public class UserWhitelist
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class AccessControlRecord
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime RecordDate { get; set; }
        public string RemoteHostAddress { get; set; }
        public string Picture { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>A gate attendance record; Id is its aggregate root id; IsSynced once written to the ERP.</summary>
    public class AttendanceRecord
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
}

using System;
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    /// <summary>
    /// The WeChat side's application form: a new application when AggregateRootId is empty, else an edit of it.
    /// </summary>
    public class EditEntryApplicationWeiXinCommand
    {
        public string AggregateRootId { get; set; }
        public int? WeChatUserId { get; set; }
        public int CompanyId { get; set; }
        public string EntryType { get; set; }
        public string EntryGate { get; set; }
        public DateTime EntryDate { get; set; }
        public string EntryPeriod { get; set; }
        public int Days { get; set; } = 1;
        public string Reason { get; set; }
        public List<EntryApplicationDriverCommand> Drivers { get; set; }
        public List<string> PlateNos { get; set; }
    }

    public class EntryApplicationDriverCommand
    {
        public string DriverName { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
    }

    public class AddFaceEquipmentCommand
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public EntranceAndExit EntranceAndExit { get; set; }
        public string BelongingGate { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateFaceEquipmentCommand : AddFaceEquipmentCommand
    {
        public int Id { get; set; }
    }

    public class DeleteFaceEquipmentCommand
    {
        public int Id { get; set; }
    }

    /// <summary>Binds a face device to a lane (LaneManagementController).</summary>
    public class BindingFaceEquipmentCommand
    {
        public int LaneId { get; set; }
        public int FaceEquipmentId { get; set; }
    }

    /// <summary>A WeChat user's face picture (a name IFileOperator stored) to check and send to the devices.</summary>
    public class VerificationFacePhotoCommand
    {
        public int WeChatUserId { get; set; }
        public string FacePicture { get; set; }
    }

    public class AddFaceLibraryCommand
    {
        public int WeChatUserId { get; set; }
        public string FacePicture { get; set; }
    }

    public class AddUserWhitelistCommand
    {
        public string Name { get; set; }
        public string IdNumber { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>What a face device reports of a person passing (TestController).</summary>
    public class AddAccessControlRecordCommand
    {
        public string DeviceId { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime RecordDate { get; set; }
        public string RemoteHostAddress { get; set; }
        public byte[] PictureData { get; set; }
    }

    public class AddAttendanceRecordCommand
    {
        public string EmployeeNo { get; set; }
        public string EmployeeName { get; set; }
        public AttendanceType AttendanceType { get; set; }
        public DataSource DataSource { get; set; } = DataSource.Manual;
        public DateTime? AttendanceTime { get; set; }
        public string DeviceId { get; set; }
        public string Remark { get; set; }
    }
}

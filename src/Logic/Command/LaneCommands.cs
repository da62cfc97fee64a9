using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    public class AddLaneCommand
    {
        public string Name { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateLaneCommand : AddLaneCommand
    {
        public int Id { get; set; }
    }

    public class AddLaneEquipmentCommand
    {
        public int LaneId { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public EntranceAndExit Direction { get; set; } = EntranceAndExit.Entrance;
        public string Remark { get; set; }
    }

    public class UpdateLaneEquipmentCommand : AddLaneEquipmentCommand
    {
        public int Id { get; set; }
    }

    public class AddLaneBlackListCommand
    {
        public string PlateNo { get; set; }
        public string Remark { get; set; }
    }

    public class EditBlackListCommand : AddLaneBlackListCommand
    {
        public int Id { get; set; }
    }

    public class AddWhiteListCommand
    {
        public string PlateNo { get; set; }
        public int? CompanyId { get; set; }
        public int? WeChatUserId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Remark { get; set; }
    }

    public class EditWhiteListCommand : AddWhiteListCommand
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// A plate a lane camera recognised, with its pictures.
    /// </summary>
    public class AddLaneRecordCommand
    {
        public string CarNoRecognitionDeviceId { get; set; }
        public int? EntryApplicationId { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime RecordDate { get; set; }
        public string PlateNo { get; set; }
        public byte[] CameraPictureData { get; set; }
        public byte[] PlateNoPictureData { get; set; }
    }

    /// <summary>
    /// The face recognition that confirmed the driver of a lane record.
    /// </summary>
    public class EditLaneRecordCommand
    {
        public int Id { get; set; }
        public Guid FaceEquipmentId { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime FaceRecognitionTime { get; set; }
        public byte[] FacePictureData { get; set; }
    }
}

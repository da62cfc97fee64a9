using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.LicensePlateRecognitionManagement
{
    /// <summary>
    /// A licence-plate lane (通道).
    /// </summary>
    public class Lane
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A plate camera of a lane; DeviceId is the id the camera sends with its records.
    /// </summary>
    public class LaneEquipment
    {
        public int Id { get; set; }
        public int LaneId { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public EntranceAndExit Direction { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A plate of the lanes' white list or black list.
    /// </summary>
    public class LaneList
    {
        public int Id { get; set; }
        public LaneListType ListType { get; set; }
        public string PlateNo { get; set; }
        public int? CompanyId { get; set; }
        public int? WeChatUserId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A plate a lane camera recognised, with its pictures (names in the file store) and, when a
    /// face device confirmed the driver afterwards, the face recognition.
    /// </summary>
    public class LaneRecord
    {
        public int Id { get; set; }
        public int LaneEquipmentId { get; set; }
        public string CarNoRecognitionDeviceId { get; set; }
        public string PlateNo { get; set; }
        public DateTime RecordDate { get; set; }
        public int? EntryApplicationId { get; set; }
        public string EmployeeNo { get; set; }
        public string CameraPicture { get; set; }
        public string PlateNoPicture { get; set; }
        public Guid? FaceEquipmentId { get; set; }
        public DateTime? FaceRecognitionTime { get; set; }
        public string FacePicture { get; set; }
    }
}

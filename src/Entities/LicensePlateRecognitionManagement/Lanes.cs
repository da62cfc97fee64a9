/*
 * Plate-recognition entities: lanes, the cameras on each lane, the white and black plate lists,
 * and the records of recognised plates. A LaneEquipment points to its Lane by LaneId, and a
 * LaneRecord points to its camera by LaneEquipmentId.
 */
using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.LicensePlateRecognitionManagement
{
    public class Lane
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>A plate camera of a lane; DeviceId is the id the camera sends with its records.</summary>
    public class LaneEquipment
    {
        public int Id { get; set; }
        public int LaneId { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        /// <summary>
        /// Whether the camera faces into or out of the site; the lane-equipment commands default it
        /// to Entrance.
        /// </summary>
        public EntranceAndExit Direction { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class LaneList
    {
        public int Id { get; set; }
        /// <summary>
        /// One table holds both lists. The black-list commands carry only PlateNo and Remark, so
        /// company, user and times come only through the white-list commands.
        /// </summary>
        public LaneListType ListType { get; set; }
        public string PlateNo { get; set; }
        public int? CompanyId { get; set; }
        public int? WeChatUserId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>A recognised plate with its pictures (file store names) and the face recognition that confirmed the driver.</summary>
    public class LaneRecord
    {
        public int Id { get; set; }
        public int LaneEquipmentId { get; set; }
        /// <summary>
        /// The device id as the camera reports it, kept beside LaneEquipmentId.
        /// </summary>
        public string CarNoRecognitionDeviceId { get; set; }
        public string PlateNo { get; set; }
        public DateTime RecordDate { get; set; }
        public int? EntryApplicationId { get; set; }
        public string EmployeeNo { get; set; }
        public string CameraPicture { get; set; }
        public string PlateNoPicture { get; set; }
        public Guid? FaceEquipmentId { get; set; }
        /// <summary>
        /// These fields are nullable, so a record can exist with no face recognition attached.
        /// </summary>
        public DateTime? FaceRecognitionTime { get; set; }
        public string FacePicture { get; set; }
    }
}

using System;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class LaneViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public int EquipmentCount { get; set; }
        public string FaceEquipmentNames { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class LanePaginationViewModel : PagedCollection<LaneViewModel>
    {
    }

    public class LaneEquipmentViewModel
    {
        public int Id { get; set; }
        public int LaneId { get; set; }
        public string LaneName { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public EntranceAndExit Direction { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A plate of the white list or black list.
    /// </summary>
    public class LaneListViewModel
    {
        public int Id { get; set; }
        public string PlateNo { get; set; }
        public int? CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int? WeChatUserId { get; set; }
        public string WeChatUserName { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class LaneListPaginationViewModel : PagedCollection<LaneListViewModel>
    {
    }

    public class LaneBlackListViewModel
    {
        public int Id { get; set; }
        public string PlateNo { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class CompanyListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class LaneRecordViewModel
    {
        public int Id { get; set; }
        public string LaneName { get; set; }
        public string EquipmentName { get; set; }
        public EntranceAndExit Direction { get; set; }
        public string PlateNo { get; set; }
        public DateTime RecordDate { get; set; }
        public int? EntryApplicationId { get; set; }
        public string EmployeeNo { get; set; }
        public DateTime? FaceRecognitionTime { get; set; }
    }

    public class LaneRecordPaginationViewModel : PagedCollection<LaneRecordViewModel>
    {
    }

    /// <summary>
    /// The pictures of a lane record as base64, null where there is none.
    /// </summary>
    public class LaneRecordPictureViewModel
    {
        public string CameraPicture { get; set; }
        public string PlateNoPicture { get; set; }
        public string FacePicture { get; set; }
    }
}

/*
 * Read-side services for lanes, their plate and face devices, the lane black and white lists, and
 * lane passage records. SQL text goes to the inherited Query, QueryFirst and Page helpers, and
 * each "@X is null or …" clause is skipped when its parameter is null. The black and white lists
 * share one table and one SELECT, split by a ListType parameter that every query binds. Lane
 * records can be exported to Excel, and their three pictures are read by file name through
 * IFileOperator and returned as Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class LaneManagementQueryService : QueryServiceBase, ILaneManagementQueryService
    {
        /// <summary>
        /// Lane options for a drop-down, sorted by name.
        /// </summary>
        public IList<LaneDropDownViewModel> GetLaneDropDown() => Query<LaneDropDownViewModel>("select Id, Name from Lane order by Name");

        /// <summary>
        /// Each lane with its count of lane devices and the face device names bound to it, joined
        /// by commas in name order.
        /// </summary>
        private const string SelectLane = @"select l.*, (select count(*) from LaneEquipment e where e.LaneId=l.Id) EquipmentCount,
            (select group_concat(f.Name order by f.Name) from FaceEquipment f where f.LaneId=l.Id) FaceEquipmentNames from Lane l";

        /// <summary>
        /// Inner join, so a device whose lane row no longer exists is not returned.
        /// </summary>
        private const string SelectEquipment = "select e.*, l.Name LaneName from LaneEquipment e join Lane l on l.Id=e.LaneId";

        public LanePaginationViewModel GetLaneByPage(LaneByPageDto dto)
        {
            // A null DTO becomes an empty one, so the name filter is dropped and every lane is
            // paged.
            dto = dto ?? new LaneByPageDto();
            return Page<LanePaginationViewModel, LaneViewModel>(SelectLane +
                " where (@Name is null or l.Name like concat('%',@Name,'%'))", dto, dto, "CreateTime desc");
        }

        /// <summary>
        /// Returns null when no lane has this id.
        /// </summary>
        public LaneViewModel GetLaneById(int id) => QueryFirst<LaneViewModel>(SelectLane + " where l.Id=@id", new { id });

        public LaneEquipmentViewModel GetLaneEquipmentById(int id) => QueryFirst<LaneEquipmentViewModel>(SelectEquipment + " where e.Id=@id", new { id });

        /// <summary>
        /// A lane's devices in ascending id order.
        /// </summary>
        public IList<LaneEquipmentViewModel> GetLaneEquipmentList(int laneId) => Query<LaneEquipmentViewModel>(SelectEquipment + " where e.LaneId=@laneId order by e.Id", new { laneId });

        /// <summary>Every face-recognition device (face, attendance and door devices).</summary>
        public IList<DropDownViewModel> QueryFaceEquipmentList() => Query<DropDownViewModel>("select cast(Id as char) Id, Name from FaceEquipment order by Name");
    }

    /// <summary>The white list and the black list are rows of LaneList told apart by ListType.</summary>
    public class LaneListQueryService : QueryServiceBase, ILaneBlackListQueryService, ILaneWhiteListQueryService
    {
        /// <summary>
        /// The WHERE already holds the ListType condition, so every query appends its own
        /// conditions starting with "and". Left joins keep rows that have no company or WeChat
        /// user, with null names.
        /// </summary>
        private const string Select = @"select x.*, c.Name CompanyName, w.Name WeChatUserName from LaneList x
            left join Company c on c.Id=x.CompanyId left join WeChatUser w on w.Id=x.WeChatUserId where x.ListType=@ListType";

        /// <summary>
        /// Black and white paging differ only in the list type passed in.
        /// </summary>
        public LaneListPaginationViewModel QueryLaneBlackListByPage(LaneListByPageDto dto) => Page(LaneListType.Black, dto);

        public LaneListPaginationViewModel GetWhiteListByPage(LaneListByPageDto dto) => Page(LaneListType.White, dto);

        /// <summary>
        /// Explicit implementation, because GetById on the white list has the same signature.
        /// </summary>
        LaneBlackListViewModel ILaneBlackListQueryService.GetById(int id) => GetById<LaneBlackListViewModel>(LaneListType.Black, id);

        /// <summary>
        /// The public GetById only ever reads white list rows.
        /// </summary>
        public LaneListViewModel GetById(int id) => GetById<LaneListViewModel>(LaneListType.White, id);

        /// <summary>
        /// Companies for a selector, sorted by name.
        /// </summary>
        public List<CompanyListModel> GetCompany() => Query<CompanyListModel>("select Id, Name from Company order by Name");

        private static LaneListPaginationViewModel Page(LaneListType listType, LaneListByPageDto dto)
        {
            dto = dto ?? new LaneListByPageDto();
            // The parameter object is built by hand, so only ListType, PlateNo and CompanyId reach
            // the SQL. PlateNo matches as a substring and CompanyId exactly.
            return Page<LaneListPaginationViewModel, LaneListViewModel>(Select + @"
                and (@PlateNo is null or x.PlateNo like concat('%',@PlateNo,'%')) and (@CompanyId is null or x.CompanyId=@CompanyId)",
                new { ListType = listType, dto.PlateNo, dto.CompanyId }, dto, "CreateTime desc");
        }

        /// <summary>
        /// The ListType condition means an id from the other list returns null instead of that row.
        /// </summary>
        private static T GetById<T>(LaneListType listType, int id) => QueryFirst<T>(Select + " and x.Id=@id", new { id, ListType = listType });
    }

    public class LaneRecordQueryService : QueryServiceBase, ILaneRecordQueryService
    {
        /// <summary>
        /// The WHERE is part of Select, so callers may only append ordering. Left joins keep
        /// records whose device or lane is gone, and the LaneId filter then excludes them.
        /// </summary>
        private const string Select = @"select r.Id, l.Name LaneName, e.Name EquipmentName, e.Direction, r.PlateNo, r.RecordDate,
            r.EntryApplicationId, r.EmployeeNo, r.FaceRecognitionTime from LaneRecord r
            left join LaneEquipment e on e.Id=r.LaneEquipmentId left join Lane l on l.Id=e.LaneId
            where (@PlateNo is null or r.PlateNo like concat('%',@PlateNo,'%')) and (@LaneId is null or e.LaneId=@LaneId)
            and (@StartTime is null or r.RecordDate>=@StartTime) and (@EndTime is null or r.RecordDate<=@EndTime)";

        /// <summary>
        /// Reads the picture files named in a record.
        /// </summary>
        private readonly IFileOperator _fileOperator;

        public LaneRecordQueryService(IFileOperator fileOperator)
        {
            _fileOperator = fileOperator;
        }

        /// <summary>
        /// Records are paged newest first by RecordDate.
        /// </summary>
        public LaneRecordPaginationViewModel GetLaneRecordByPage(LaneRecordPageDto dto)
        {
            dto = dto ?? new LaneRecordPageDto();
            return Page<LaneRecordPaginationViewModel, LaneRecordViewModel>(Select, dto, dto, "RecordDate desc");
        }

        public LaneRecordPictureViewModel GetLaneRecordPicture(int recordId)
        {
            // A missing record raises KeyNotFoundException instead of returning null.
            var pictures = QueryFirst<LaneRecordPictureViewModel>("select CameraPicture, PlateNoPicture, FacePicture from LaneRecord where Id=@recordId",
                new { recordId }) ?? throw new KeyNotFoundException("通道记录不存在");
            // Each column first holds a stored file name and is overwritten with that file's
            // Base64 content, so the same model carries names in and contents out.
            pictures.CameraPicture = Read(pictures.CameraPicture);
            pictures.PlateNoPicture = Read(pictures.PlateNoPicture);
            pictures.FacePicture = Read(pictures.FacePicture);
            return pictures;
        }

        /// <summary>Every record that matches the page's filters, newest first.</summary>
        public MemoryStream Export(LaneRecordPageDto dto)
        {
            // A null DTO exports every record.
            var records = Query<LaneRecordViewModel>(Select + " order by r.RecordDate desc", dto ?? new LaneRecordPageDto());
            // Direction becomes the first label for Entrance and the second for any other value.
            return ExcelHelper.Write(new[] { "通道", "设备", "方向", "车牌号", "识别时间", "工号", "人脸识别时间" },
                records.Select(r => new object[]
                {
                    r.LaneName, r.EquipmentName, r.Direction == EntranceAndExit.Entrance ? "入口" : "出口", r.PlateNo, r.RecordDate,
                    r.EmployeeNo, r.FaceRecognitionTime
                }));
        }

        /// <summary>
        /// A null or empty name gives null instead of an error, so a record with only some pictures
        /// still returns the others.
        /// </summary>
        private string Read(string name) => string.IsNullOrEmpty(name) ? null : Convert.ToBase64String(_fileOperator.ReadFileStream(name));
    }
}

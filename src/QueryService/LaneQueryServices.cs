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
        public IList<LaneDropDownViewModel> GetLaneDropDown()
        {
            return Query<LaneDropDownViewModel>("select Id, Name from Lane order by Name");
        }

        private const string SelectLane = @"select l.Id, l.Name, l.Remark, l.CreateTime,
            (select count(*) from LaneEquipment e where e.LaneId=l.Id) EquipmentCount,
            (select group_concat(f.Name order by f.Name) from FaceEquipment f where f.LaneId=l.Id) FaceEquipmentNames from Lane l";

        private const string SelectEquipment = @"select e.Id, e.LaneId, l.Name LaneName, e.Name, e.DeviceId, e.RemoteHostAddress,
            e.Port, e.Direction, e.Remark, e.CreateTime from LaneEquipment e join Lane l on l.Id=e.LaneId";

        public LanePaginationViewModel GetLaneByPage(LaneByPageDto dto)
        {
            dto = dto ?? new LaneByPageDto();
            return Page<LanePaginationViewModel, LaneViewModel>(SelectLane +
                " where (@Name is null or l.Name like concat('%',@Name,'%'))", dto, dto, "CreateTime desc");
        }

        public LaneViewModel GetLaneById(int id)
        {
            return QueryFirst<LaneViewModel>(SelectLane + " where l.Id=@id", new { id });
        }

        public LaneEquipmentViewModel GetLaneEquipmentById(int id)
        {
            return QueryFirst<LaneEquipmentViewModel>(SelectEquipment + " where e.Id=@id", new { id });
        }

        public IList<LaneEquipmentViewModel> GetLaneEquipmentList(int laneId)
        {
            return Query<LaneEquipmentViewModel>(SelectEquipment + " where e.LaneId=@laneId order by e.Id", new { laneId });
        }

        /// <summary>
        /// Every face-recognition device (face, attendance and door devices), by id and name.
        /// </summary>
        public IList<DropDownViewModel> QueryFaceEquipmentList()
        {
            return Query<DropDownViewModel>("select cast(Id as char) Id, Name from FaceEquipment order by Name");
        }
    }

    /// <summary>
    /// The white list and the black list are rows of LaneList told apart by ListType.
    /// </summary>
    public abstract class LaneListQueryServiceBase : QueryServiceBase
    {
        protected const string Select = @"select x.Id, x.PlateNo, x.CompanyId, c.Name CompanyName, x.WeChatUserId, w.Name WeChatUserName,
            x.StartTime, x.EndTime, x.Remark, x.CreateTime from LaneList x
            left join Company c on c.Id=x.CompanyId left join WeChatUser w on w.Id=x.WeChatUserId where x.ListType=@ListType";

        protected static LaneListPaginationViewModel PageOf(LaneListType listType, LaneListByPageDto dto)
        {
            dto = dto ?? new LaneListByPageDto();
            return Page<LaneListPaginationViewModel, LaneListViewModel>(Select + @"
                and (@PlateNo is null or x.PlateNo like concat('%',@PlateNo,'%')) and (@CompanyId is null or x.CompanyId=@CompanyId)",
                new { ListType = listType, dto.PlateNo, dto.CompanyId }, dto, "CreateTime desc");
        }
    }

    public class LaneBlackListQueryService : LaneListQueryServiceBase, ILaneBlackListQueryService
    {
        public LaneListPaginationViewModel QueryLaneBlackListByPage(LaneListByPageDto dto)
        {
            return PageOf(LaneListType.Black, dto);
        }

        public LaneBlackListViewModel GetById(int id)
        {
            return QueryFirst<LaneBlackListViewModel>("select Id, PlateNo, Remark, CreateTime from LaneList where Id=@id and ListType=@ListType",
                new { id, ListType = LaneListType.Black });
        }
    }

    public class LaneWhiteListQueryService : LaneListQueryServiceBase, ILaneWhiteListQueryService
    {
        public LaneListPaginationViewModel GetWhiteListByPage(LaneListByPageDto dto)
        {
            return PageOf(LaneListType.White, dto);
        }

        public List<CompanyListModel> GetCompany()
        {
            return Query<CompanyListModel>("select Id, Name from Company order by Name");
        }

        public LaneListViewModel GetById(int id)
        {
            return QueryFirst<LaneListViewModel>(Select + " and x.Id=@id", new { id, ListType = LaneListType.White });
        }
    }

    public class LaneRecordQueryService : QueryServiceBase, ILaneRecordQueryService
    {
        private const string Select = @"select r.Id, l.Name LaneName, e.Name EquipmentName, e.Direction, r.PlateNo, r.RecordDate,
            r.EntryApplicationId, r.EmployeeNo, r.FaceRecognitionTime from LaneRecord r
            left join LaneEquipment e on e.Id=r.LaneEquipmentId left join Lane l on l.Id=e.LaneId
            where (@PlateNo is null or r.PlateNo like concat('%',@PlateNo,'%')) and (@LaneId is null or e.LaneId=@LaneId)
            and (@StartTime is null or r.RecordDate>=@StartTime) and (@EndTime is null or r.RecordDate<=@EndTime)";

        private readonly IFileOperator _fileOperator;

        public LaneRecordQueryService(IFileOperator fileOperator)
        {
            _fileOperator = fileOperator;
        }

        public LaneRecordPaginationViewModel GetLaneRecordByPage(LaneRecordPageDto dto)
        {
            dto = dto ?? new LaneRecordPageDto();
            return Page<LaneRecordPaginationViewModel, LaneRecordViewModel>(Select, dto, dto, "RecordDate desc");
        }

        public LaneRecordPictureViewModel GetLaneRecordPicture(int recordId)
        {
            var names = QueryFirst<LaneRecordPictureViewModel>(
                "select CameraPicture, PlateNoPicture, FacePicture from LaneRecord where Id=@recordId", new { recordId });
            if (names == null)
                throw new KeyNotFoundException("通道记录不存在");
            return new LaneRecordPictureViewModel
            {
                CameraPicture = Read(names.CameraPicture),
                PlateNoPicture = Read(names.PlateNoPicture),
                FacePicture = Read(names.FacePicture)
            };
        }

        /// <summary>
        /// Every record that matches the page's filters, newest first.
        /// </summary>
        public MemoryStream Export(LaneRecordPageDto dto)
        {
            var records = Query<LaneRecordViewModel>(Select + " order by r.RecordDate desc", dto ?? new LaneRecordPageDto());
            return ExcelHelper.Write(new[] { "通道", "设备", "方向", "车牌号", "识别时间", "工号", "人脸识别时间" },
                records.Select(r => new object[]
                {
                    r.LaneName, r.EquipmentName, r.Direction == EntranceAndExit.Entrance ? "入口" : "出口", r.PlateNo, r.RecordDate,
                    r.EmployeeNo, r.FaceRecognitionTime
                }));
        }

        private string Read(string name)
        {
            return string.IsNullOrEmpty(name) ? null : Convert.ToBase64String(_fileOperator.ReadFileStream(name));
        }
    }
}

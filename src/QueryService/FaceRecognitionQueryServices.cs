using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWeb;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class EntryApplicationQueryService : QueryServiceBase, IEntryApplicationQueryService
    {
        private const string Select = @"select a.Id, a.AggregateRootId, a.WeChatUserId, a.CompanyId, a.CompanyName, a.EntryType, a.EntryGate,
            (select Name from DictionaryItem where DictType='EntryGate' and Code=a.EntryGate limit 1) EntryGateName, a.EntryDate, a.EntryPeriod,
            a.Days, a.Reason, a.CreateTime,
            (select group_concat(d.DriverName) from EntryApplicationDriver d where d.EntryApplicationId=a.Id) DriverNames,
            (select group_concat(p.PlateNo) from EntryApplicationPlate p where p.EntryApplicationId=a.Id) PlateNos
            from EntryApplication a";

        private const string Where = @" where (@CompanyName is null or a.CompanyName like concat('%',@CompanyName,'%'))
            and (@DriverName is null or exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.DriverName like concat('%',@DriverName,'%')))
            and (@IdNumber is null or exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.IdNumber=@IdNumber))
            and (@PlateNo is null or exists (select 1 from EntryApplicationPlate p where p.EntryApplicationId=a.Id and p.PlateNo like concat('%',@PlateNo,'%')))
            and (@EntryGate is null or a.EntryGate=@EntryGate)
            and (@StartDate is null or a.EntryDate>=@StartDate) and (@EndDate is null or a.EntryDate<=@EndDate)";

        private static object Filter(EntryApplicationByPageDto dto, string companyName)
        {
            return new { CompanyName = companyName, dto.DriverName, dto.IdNumber, dto.PlateNo, dto.EntryGate, dto.StartDate, dto.EndDate };
        }

        public EntryApplicationPaginationViewModel GetEntryApplicationByPage(EntryApplicationByPageDto dto, string companyName)
        {
            return Page<EntryApplicationPaginationViewModel, EntryApplicationViewModel>(Select + Where, Filter(dto, companyName), dto, "CreateTime desc");
        }

        public EntryApplicationMergeDataViewModel GetEntryApplicationMergeDataById(int id)
        {
            var application = QueryFirst<EntryApplicationMergeDataViewModel>(Select + " where a.Id=@id", new { id });
            if (application != null)
            {
                application.Drivers = Query<DriverPageViewModel>(DriverQueryService.Select + " where d.EntryApplicationId=@id", new { id });
                application.Plates = Query<PlatePageViewModel>(PlateQueryService.Select + " where p.EntryApplicationId=@id", new { id });
            }
            return application;
        }

        public MemoryStream Export(EntryApplicationByPageDto dto)
        {
            dto = dto ?? new EntryApplicationByPageDto();
            var rows = Query<EntryApplicationViewModel>(Select + Where + " order by a.CreateTime desc", Filter(dto, dto.CompanyName));
            return ExcelHelper.Write(new[] { "物流公司", "司机", "车牌号", "进厂类型", "进厂门", "进厂日期", "进厂时段", "天数", "事由", "申请时间" },
                rows.Select(r => new object[] { r.CompanyName, r.DriverNames, r.PlateNos, r.EntryType, r.EntryGateName ?? r.EntryGate,
                    r.EntryDate.ToString("yyyy-MM-dd"), r.EntryPeriod, r.Days, r.Reason, r.CreateTime }));
        }

        /// <summary>
        /// The latest application (entry or supplementary) holding the driver whose days cover today.
        /// </summary>
        public EntryApplicationViewModel GetEffectiveEntryApplicationByIdNumber(string idNumber)
        {
            return QueryFirst<EntryApplicationViewModel>(Select + @" where exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.IdNumber=@idNumber)
                and a.EntryDate<=curdate() and date_add(a.EntryDate, interval a.Days day)>curdate() order by a.CreateTime desc limit 1", new { idNumber });
        }
    }

    public class DriverQueryService : QueryServiceBase, IDriverQueryService
    {
        internal const string Select = @"select d.Id, d.EntryApplicationId, d.DriverName, d.IdNumber, d.Phone, d.FaceSendStatus, a.CompanyId, a.CompanyName
            from EntryApplicationDriver d join EntryApplication a on a.Id=d.EntryApplicationId";

        /// <summary>Each driver once (by ID number), as their latest application gives them.</summary>
        public List<DriverPageViewModel> GetAllDrivers()
        {
            return Query<DriverPageViewModel>(Select + " where d.Id in (select max(Id) from EntryApplicationDriver group by IdNumber) order by d.DriverName");
        }

        public List<DriverPageViewModel> GetDriversByCompanyId(int companyId)
        {
            return Query<DriverPageViewModel>(Select + @" where d.Id in (select max(x.Id) from EntryApplicationDriver x join EntryApplication y on y.Id=x.EntryApplicationId
                where y.CompanyId=@companyId group by x.IdNumber) order by d.DriverName", new { companyId });
        }
    }

    public class PlateQueryService : QueryServiceBase, IPlateQueryService
    {
        internal const string Select = @"select p.Id, p.EntryApplicationId, p.PlateNo, a.CompanyId, a.CompanyName
            from EntryApplicationPlate p join EntryApplication a on a.Id=p.EntryApplicationId";

        public List<PlatePageViewModel> GetAllPlates()
        {
            return Query<PlatePageViewModel>(Select + " where p.Id in (select max(Id) from EntryApplicationPlate group by PlateNo) order by p.PlateNo");
        }

        public List<PlatePageViewModel> GetPlatesByCompanyId(int companyId)
        {
            return Query<PlatePageViewModel>(Select + @" where p.Id in (select max(x.Id) from EntryApplicationPlate x join EntryApplication y on y.Id=x.EntryApplicationId
                where y.CompanyId=@companyId group by x.PlateNo) order by p.PlateNo", new { companyId });
        }
    }

    public class ApplyInFactoryQueryService : QueryServiceBase, IApplyInFactoryQueryService
    {
        public List<EntryGateViewModel> GetGates()
        {
            return Query<EntryGateViewModel>("select Code, Name from DictionaryItem where DictType='EntryGate' order by Sort, Code");
        }

        /// <summary>The periods of the dictionary type EntryPeriod, each with the applications of the date that hold it.</summary>
        public List<EntryPeriodViewModel> GetEntryPeriods(string date)
        {
            var day = DateTime.Parse(date).Date;
            return Query<EntryPeriodViewModel>(@"select i.Code, i.Name,
                (select count(*) from EntryApplication a where a.EntryDate=@day and a.EntryPeriod=i.Code) ApplicationCount
                from DictionaryItem i where i.DictType='EntryPeriod' order by i.Sort, i.Code", new { day });
        }

        /// <summary>The days an application may cover: the dictionary type EntryDays's first item, null when none is set.</summary>
        public int? GetDays()
        {
            var days = QueryFirst<string>("select Name from DictionaryItem where DictType='EntryDays' order by Sort limit 1");
            return int.TryParse(days, out var value) ? value : (int?)null;
        }
    }

    public class FaceEquipmentQueryService : QueryServiceBase, IFaceEquipmentQueryService
    {
        private const string Select = @"select e.*, (select Name from DictionaryItem where DictType='EntryGate' and Code=e.BelongingGate limit 1) BelongingGateName
            from FaceEquipment e";

        public EquipmentPaginationViewModel GetEquipmentByPage(FaceEquipmentDto dto)
        {
            dto = dto ?? new FaceEquipmentDto();
            return Page<EquipmentPaginationViewModel, EquipmentViewModel>(Select + @" where (@Name is null or e.Name like concat('%',@Name,'%'))
                and (@EquipmentType is null or e.EquipmentType=@EquipmentType) and (@BelongingGate is null or e.BelongingGate=@BelongingGate)", dto, dto, "CreateTime desc");
        }

        public EquipmentViewModel GetById(int id)
        {
            return QueryFirst<EquipmentViewModel>(Select + " where e.Id=@id", new { id });
        }

        public IList<EquipmentForFaceLibraryViewModel> GetEquipmentForFaceLibrary(int faceId)
        {
            return Query<EquipmentForFaceLibraryViewModel>(@"select e.Id FaceEquipmentId, e.DeviceId, e.Name, e.RemoteHostAddress,
                coalesce(s.FaceSendStatus, 0) FaceSendStatus, s.UpdateTime from FaceEquipment e
                left join FaceSend s on s.FaceEquipmentId=e.Id and s.FaceLibraryId=@faceId order by e.Name", new { faceId });
        }
    }

    /// <summary>What the picture reads share: a stored name read back through IFileOperator.</summary>
    public abstract class PictureQueryServiceBase : QueryServiceBase
    {
        private readonly IFileOperator _fileOperator;

        protected PictureQueryServiceBase(IFileOperator fileOperator)
        {
            _fileOperator = fileOperator;
        }

        protected PictureViewModel Picture(string name, string missing)
        {
            if (string.IsNullOrEmpty(name))
                throw new KeyNotFoundException(missing);
            return new PictureViewModel { Name = name, Picture = Convert.ToBase64String(_fileOperator.ReadFileStream(name)) };
        }
    }

    public class FaceLibraryQueryService : PictureQueryServiceBase, IFaceLibraryQueryService
    {
        private const string Select = @"select f.Id, f.WeChatUserId, u.Name, u.PhoneNumber, f.FacePicture, f.VerificationStatus, f.FaceSendStatus, f.CreateTime
            from FaceLibrary f left join WeChatUser u on u.Id=f.WeChatUserId";

        public FaceLibraryQueryService(IFileOperator fileOperator) : base(fileOperator)
        {
        }

        public FaceLibraryViewModel QueryById(int id)
        {
            return QueryFirst<FaceLibraryViewModel>(Select + " where f.Id=@id", new { id });
        }

        public FaceLibraryPaginationViewModel QueryByPage(FaceLibraryPageDto dto)
        {
            dto = dto ?? new FaceLibraryPageDto();
            return Page<FaceLibraryPaginationViewModel, FaceLibraryViewModel>(Select + @" where (@Name is null or u.Name like concat('%',@Name,'%'))
                and (@PhoneNumber is null or u.PhoneNumber like concat('%',@PhoneNumber,'%'))
                and (@VerificationStatus is null or f.VerificationStatus=@VerificationStatus) and (@FaceSendStatus is null or f.FaceSendStatus=@FaceSendStatus)",
                dto, dto, "CreateTime desc");
        }

        public PictureViewModel GetFacePicture(int id)
        {
            return Picture(QueryFirst<string>("select FacePicture from FaceLibrary where Id=@id", new { id }), "人脸图片不存在");
        }
    }

    public class UserWhitelistQueryService : QueryServiceBase, IUserWhitelistQueryService
    {
        public UserWhitelistPaginationViewModel GetByPage(UserWhitelistPageDto dto)
        {
            dto = dto ?? new UserWhitelistPageDto();
            return Page<UserWhitelistPaginationViewModel, UserWhitelistViewModel>(@"select * from UserWhitelist
                where (@Name is null or Name like concat('%',@Name,'%')) and (@IdNumber is null or IdNumber like concat('%',@IdNumber,'%'))
                and (@CompanyName is null or CompanyName like concat('%',@CompanyName,'%'))", dto, dto, "CreateTime desc");
        }

        public UserWhitelistViewModel GetById(int id)
        {
            return QueryFirst<UserWhitelistViewModel>("select * from UserWhitelist where Id=@id", new { id });
        }
    }

    public class AccessControlRecordQueryService : PictureQueryServiceBase, IAccessControlRecordQueryService
    {
        private const string Select = @"select r.Id, r.DeviceId, e.Name EquipmentName, e.BelongingGate, e.EntranceAndExit, r.EmployeeNo, r.RecordDate,
            r.RemoteHostAddress, r.Picture from AccessControlRecord r left join FaceEquipment e on e.DeviceId=r.DeviceId
            where (@EmployeeNo is null or r.EmployeeNo like concat('%',@EmployeeNo,'%')) and (@EquipmentName is null or e.Name like concat('%',@EquipmentName,'%'))
            and (@StartTime is null or r.RecordDate>=@StartTime) and (@EndTime is null or r.RecordDate<=@EndTime)";

        public AccessControlRecordQueryService(IFileOperator fileOperator) : base(fileOperator)
        {
        }

        public AccessControlRecordPaginationViewModel GetRecordByPage(AccessControlRecordPageDto dto)
        {
            dto = dto ?? new AccessControlRecordPageDto();
            return Page<AccessControlRecordPaginationViewModel, AccessControlRecordViewModel>(Select, dto, dto, "RecordDate desc");
        }

        public PictureViewModel GetRecordPicture(int recordId)
        {
            return Picture(QueryFirst<string>("select Picture from AccessControlRecord where Id=@recordId", new { recordId }), "门禁记录照片不存在");
        }

        public MemoryStream Export(AccessControlRecordPageDto dto)
        {
            var rows = Query<AccessControlRecordViewModel>(Select + " order by r.RecordDate desc", dto ?? new AccessControlRecordPageDto());
            return ExcelHelper.Write(new[] { "设备编号", "设备名称", "所属门", "人员编号", "记录时间", "设备地址" },
                rows.Select(r => new object[] { r.DeviceId, r.EquipmentName, r.BelongingGate, r.EmployeeNo, r.RecordDate, r.RemoteHostAddress }));
        }
    }

    public class AttendanceRecordQueryService : QueryServiceBase, IAttendanceRecordQueryService
    {
        private const string Select = @"select * from AttendanceRecord
            where (@EmployeeNo is null or EmployeeNo like concat('%',@EmployeeNo,'%')) and (@EmployeeName is null or EmployeeName like concat('%',@EmployeeName,'%'))
            and (@AttendanceType is null or AttendanceType=@AttendanceType) and (@DataSource is null or DataSource=@DataSource)
            and (@IsSynced is null or IsSynced=@IsSynced) and (@StartTime is null or AttendanceTime>=@StartTime) and (@EndTime is null or AttendanceTime<=@EndTime)";

        public AttendanceRecordPaginationViewModel GetAttendanceRecordByPage(AttendanceRecordByPageDto dto)
        {
            dto = dto ?? new AttendanceRecordByPageDto();
            return Page<AttendanceRecordPaginationViewModel, AttendanceRecordViewModel>(Select, dto, dto, "AttendanceTime desc");
        }

        public AttendanceRecordViewModel GetAttendanceRecordById(string aggregateRootId)
        {
            return QueryFirst<AttendanceRecordViewModel>("select * from AttendanceRecord where Id=@aggregateRootId", new { aggregateRootId });
        }

        public MemoryStream Export(AttendanceRecordByPageDto dto)
        {
            var rows = Query<AttendanceRecordViewModel>(Select + " order by AttendanceTime desc", dto ?? new AttendanceRecordByPageDto());
            return ExcelHelper.Write(new[] { "工号", "姓名", "考勤类型", "数据来源", "考勤时间", "设备编号", "已同步ERP", "备注" },
                rows.Select(r => new object[] { r.EmployeeNo, r.EmployeeName, r.AttendanceType == Entities.Enums.AttendanceType.OnDuty ? "上班" : "下班",
                    r.DataSource == Entities.Enums.DataSource.Manual ? "手动" : "自动", r.AttendanceTime, r.DeviceId, r.IsSynced ? "是" : "否", r.Remark }));
        }
    }
}

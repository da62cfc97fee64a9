/*
 * Read-side services for entry applications, face devices, face photos, whitelists, door and
 * attendance records: each method builds SQL text and passes it with a parameter object to the
 * inherited Query, QueryFirst or Page helpers. Every filter clause has the form "@X is null or …",
 * so any DTO property left null drops that condition. The Export methods reuse the same filter
 * text without paging and hand the rows to ExcelHelper.Write, whose header array must list columns
 * in the same order as each row's object array. Photo lookups go through PictureQueryServiceBase,
 * which reads a stored file name through IFileOperator and returns the bytes as Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWeb;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb;

namespace NordeFen.UnattendedWeighing.QueryService
{
    /// <summary>Entry applications, their drivers and plates, and the options of the application form.</summary>
    public class EntryApplicationQueryService : QueryServiceBase, IEntryApplicationQueryService, IDriverQueryService, IPlateQueryService, IApplyInFactoryQueryService
    {
        /// <summary>
        /// Each application row plus the gate's dictionary name and the comma-joined driver names
        /// and plate numbers from its child tables. The "limit 1" keeps the gate name to a single
        /// value even if a code repeats in the dictionary.
        /// </summary>
        private const string Select = @"select a.*, (select Name from DictionaryItem where DictType='EntryGate' and Code=a.EntryGate limit 1) EntryGateName,
            (select group_concat(d.DriverName) from EntryApplicationDriver d where d.EntryApplicationId=a.Id) DriverNames,
            (select group_concat(p.PlateNo) from EntryApplicationPlate p where p.EntryApplicationId=a.Id) PlateNos
            from EntryApplication a";

        /// <summary>
        /// Driver and plate conditions use exists, so an application with several matching drivers
        /// still appears only once. IdNumber must match exactly, while names and plates match as
        /// substrings. Both date bounds are inclusive.
        /// </summary>
        private const string Where = @" where (@CompanyName is null or a.CompanyName like concat('%',@CompanyName,'%'))
            and (@DriverName is null or exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.DriverName like concat('%',@DriverName,'%')))
            and (@IdNumber is null or exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.IdNumber=@IdNumber))
            and (@PlateNo is null or exists (select 1 from EntryApplicationPlate p where p.EntryApplicationId=a.Id and p.PlateNo like concat('%',@PlateNo,'%')))
            and (@EntryGate is null or a.EntryGate=@EntryGate)
            and (@StartDate is null or a.EntryDate>=@StartDate) and (@EndDate is null or a.EntryDate<=@EndDate)";

        /// <summary>
        /// Joins a child table to its application to add CompanyId and CompanyName. The table name
        /// is placed into the SQL text itself, and the callers here pass only
        /// EntryApplicationDriver or EntryApplicationPlate.
        /// </summary>
        private static string SelectPart(string table) =>
            $"select x.*, a.CompanyId, a.CompanyName from {table} x join EntryApplication a on a.Id=x.EntryApplicationId";

        /// <summary>Each driver or plate once (by key), as its latest application (of the company, if given) gives it.</summary>
        private static List<T> Latest<T>(string table, string key, string order, int? companyId) => Query<T>(SelectPart(table) +
            $@" where x.Id in (select max(y.Id) from {table} y join EntryApplication b on b.Id=y.EntryApplicationId
            where @companyId is null or b.CompanyId=@companyId group by y.{key}) order by x.{order}", new { companyId });

        /// <summary>
        /// Unlike the other page methods, this one reads dto before any null check, so dto must not
        /// be null.
        /// </summary>
        public EntryApplicationPaginationViewModel GetEntryApplicationByPage(EntryApplicationByPageDto dto, string companyName)
        {
            // The companyName argument overwrites whatever CompanyName the caller put in the DTO;
            // a null companyName removes the company filter.
            dto.CompanyName = companyName;
            // The DTO serves both as the SQL parameter object and as the paging settings, and
            // results are sorted newest first by CreateTime.
            return Page<EntryApplicationPaginationViewModel, EntryApplicationViewModel>(Select + Where, dto, dto, "CreateTime desc");
        }

        public EntryApplicationMergeDataViewModel GetEntryApplicationMergeDataById(int id)
        {
            // When no application has this id, the result is null and the driver and plate lists
            // below are never loaded.
            var application = QueryFirst<EntryApplicationMergeDataViewModel>(Select + " where a.Id=@id", new { id });
            if (application != null)
            {
                // Drivers and plates are loaded by two further queries keyed on the same id, each
                // row also carrying the parent's company columns.
                application.Drivers = Query<DriverPageViewModel>(SelectPart("EntryApplicationDriver") + " where x.EntryApplicationId=@id", new { id });
                application.Plates = Query<PlatePageViewModel>(SelectPart("EntryApplicationPlate") + " where x.EntryApplicationId=@id", new { id });
            }
            return application;
        }

        public MemoryStream Export(EntryApplicationByPageDto dto)
        {
            // A null DTO becomes an empty one, so every filter is null and every application is
            // exported.
            var rows = Query<EntryApplicationViewModel>(Select + Where + " order by a.CreateTime desc", dto ?? new EntryApplicationByPageDto());
            // The gate column falls back to the raw gate code when the dictionary has no name for
            // it, and EntryDate is written as yyyy-MM-dd.
            return ExcelHelper.Write(new[] { "物流公司", "司机", "车牌号", "进厂类型", "进厂门", "进厂日期", "进厂时段", "天数", "事由", "申请时间" },
                rows.Select(r => new object[] { r.CompanyName, r.DriverNames, r.PlateNos, r.EntryType, r.EntryGateName ?? r.EntryGate,
                    r.EntryDate.ToString("yyyy-MM-dd"), r.EntryPeriod, r.Days, r.Reason, r.CreateTime }));
        }

        /// <summary>The latest application holding the driver whose days cover today.</summary>
        public EntryApplicationViewModel GetEffectiveEntryApplicationByIdNumber(string idNumber)
        {
            // An application is effective while EntryDate <= today < EntryDate + Days. Example:
            // EntryDate on the 10th with Days 3 covers the 10th, 11th and 12th but not the 13th;
            // Days 0 never covers today. If several applications qualify, the most recently
            // created one wins.
            return QueryFirst<EntryApplicationViewModel>(Select + @" where exists (select 1 from EntryApplicationDriver d where d.EntryApplicationId=a.Id and d.IdNumber=@idNumber)
                and a.EntryDate<=curdate() and date_add(a.EntryDate, interval a.Days day)>curdate() order by a.CreateTime desc limit 1", new { idNumber });
        }

        /// <summary>
        /// A null company id makes the companyId condition in Latest true for every row, so all
        /// companies are included.
        /// </summary>
        public List<DriverPageViewModel> GetAllDrivers() => GetDriversByCompanyId(null);

        /// <summary>
        /// Drivers are grouped by IdNumber, keeping the row with the highest Id for each, and are
        /// sorted by driver name.
        /// </summary>
        public List<DriverPageViewModel> GetDriversByCompanyId(int? companyId) => Latest<DriverPageViewModel>("EntryApplicationDriver", "IdNumber", "DriverName", companyId);

        public List<PlatePageViewModel> GetAllPlates() => GetPlatesByCompanyId(null);

        /// <summary>
        /// Plates are grouped by PlateNo, keeping the row with the highest Id for each, and are
        /// sorted by plate number.
        /// </summary>
        public List<PlatePageViewModel> GetPlatesByCompanyId(int? companyId) => Latest<PlatePageViewModel>("EntryApplicationPlate", "PlateNo", "PlateNo", companyId);

        /// <summary>
        /// Gates come from the EntryGate dictionary, ordered by Sort and then by Code when Sort
        /// values tie.
        /// </summary>
        public List<EntryGateViewModel> GetGates() =>
            Query<EntryGateViewModel>("select Code, Name from DictionaryItem where DictType='EntryGate' order by Sort, Code");

        /// <summary>
        /// Each EntryPeriod dictionary item comes with the count of applications on that day in
        /// that period. DateTime.Parse throws on null or unparseable text, and .Date cuts any time
        /// part to midnight before the comparison with EntryDate.
        /// </summary>
        public List<EntryPeriodViewModel> GetEntryPeriods(string date) => Query<EntryPeriodViewModel>(@"select i.Code, i.Name,
            (select count(*) from EntryApplication a where a.EntryDate=@day and a.EntryPeriod=i.Code) ApplicationCount
            from DictionaryItem i where i.DictType='EntryPeriod' order by i.Sort, i.Code", new { day = DateTime.Parse(date).Date });

        /// <summary>The first item of the dictionary type EntryDays.</summary>
        public int? GetDays() => int.TryParse(QueryFirst<string>("select Name from DictionaryItem where DictType='EntryDays' order by Sort limit 1"),
            out var days) ? days : (int?)null;
    }

    /// <summary>
    /// Face devices, each with the dictionary name of the gate it belongs to.
    /// </summary>
    public class FaceEquipmentQueryService : QueryServiceBase, IFaceEquipmentQueryService
    {
        private const string Select = @"select e.*, (select Name from DictionaryItem where DictType='EntryGate' and Code=e.BelongingGate limit 1) BelongingGateName
            from FaceEquipment e";

        /// <summary>
        /// Name matches as a substring, while EquipmentType and BelongingGate must match exactly.
        /// </summary>
        public EquipmentPaginationViewModel GetEquipmentByPage(FaceEquipmentDto dto) =>
            Page<EquipmentPaginationViewModel, EquipmentViewModel>(Select + @" where (@Name is null or e.Name like concat('%',@Name,'%'))
                and (@EquipmentType is null or e.EquipmentType=@EquipmentType) and (@BelongingGate is null or e.BelongingGate=@BelongingGate)", dto ?? new FaceEquipmentDto(), dto, "CreateTime desc");

        /// <summary>
        /// Returns null when no device has this id.
        /// </summary>
        public EquipmentViewModel GetById(int id) => QueryFirst<EquipmentViewModel>(Select + " where e.Id=@id", new { id });

        /// <summary>
        /// Lists every device for one face. The left join, together with the FaceLibraryId
        /// condition in the join, lets devices this face was never sent to appear with
        /// FaceSendStatus 0 and a null UpdateTime.
        /// </summary>
        public IList<EquipmentForFaceLibraryViewModel> GetEquipmentForFaceLibrary(int faceId) => Query<EquipmentForFaceLibraryViewModel>(
            @"select e.Id FaceEquipmentId, e.DeviceId, e.Name, e.RemoteHostAddress, coalesce(s.FaceSendStatus, 0) FaceSendStatus, s.UpdateTime
            from FaceEquipment e left join FaceSend s on s.FaceEquipmentId=e.Id and s.FaceLibraryId=@faceId order by e.Name", new { faceId });
    }

    /// <summary>
    /// Shared base for services that return a stored picture file as Base64 text.
    /// </summary>
    public abstract class PictureQueryServiceBase : QueryServiceBase
    {
        /// <summary>
        /// Reads picture files by the name stored in the database row.
        /// </summary>
        private readonly IFileOperator _fileOperator;

        protected PictureQueryServiceBase(IFileOperator fileOperator)
        {
            _fileOperator = fileOperator;
        }

        /// <summary>
        /// Turns a stored file name into a PictureViewModel; missing is the message of the
        /// exception raised when there is no file name.
        /// </summary>
        protected PictureViewModel Picture(string name, string missing)
        {
            // A null or empty name is reported as KeyNotFoundException, so an empty picture column
            // is reported the same way as a missing row.
            if (string.IsNullOrEmpty(name))
                throw new KeyNotFoundException(missing);
            // The file's bytes are read by name and encoded as Base64, and the name is returned
            // alongside them.
            return new PictureViewModel { Name = name, Picture = Convert.ToBase64String(_fileOperator.ReadFileStream(name)) };
        }
    }

    public class FaceLibraryQueryService : PictureQueryServiceBase, IFaceLibraryQueryService
    {
        /// <summary>
        /// Left join, so faces without a linked WeChat user are still listed, with null Name and
        /// PhoneNumber.
        /// </summary>
        private const string Select = "select f.*, u.Name, u.PhoneNumber from FaceLibrary f left join WeChatUser u on u.Id=f.WeChatUserId";

        public FaceLibraryQueryService(IFileOperator fileOperator) : base(fileOperator)
        {
        }

        public FaceLibraryViewModel QueryById(int id) => QueryFirst<FaceLibraryViewModel>(Select + " where f.Id=@id", new { id });

        /// <summary>
        /// Name and phone match as substrings of the linked user's fields; both status filters must
        /// match exactly.
        /// </summary>
        public FaceLibraryPaginationViewModel QueryByPage(FaceLibraryPageDto dto) =>
            Page<FaceLibraryPaginationViewModel, FaceLibraryViewModel>(Select + @" where (@Name is null or u.Name like concat('%',@Name,'%'))
                and (@PhoneNumber is null or u.PhoneNumber like concat('%',@PhoneNumber,'%'))
                and (@VerificationStatus is null or f.VerificationStatus=@VerificationStatus) and (@FaceSendStatus is null or f.FaceSendStatus=@FaceSendStatus)",
                dto ?? new FaceLibraryPageDto(), dto, "CreateTime desc");

        /// <summary>
        /// Reads only the FacePicture column and passes it to Picture, which raises
        /// KeyNotFoundException when the column is empty.
        /// </summary>
        public PictureViewModel GetFacePicture(int id) =>
            Picture(QueryFirst<string>("select FacePicture from FaceLibrary where Id=@id", new { id }), "人脸图片不存在");
    }

    public class UserWhitelistQueryService : QueryServiceBase, IUserWhitelistQueryService
    {
        /// <summary>
        /// Name, IdNumber and CompanyName all match as substrings; results are sorted newest first
        /// by CreateTime.
        /// </summary>
        public UserWhitelistPaginationViewModel GetByPage(UserWhitelistPageDto dto) =>
            Page<UserWhitelistPaginationViewModel, UserWhitelistViewModel>(@"select * from UserWhitelist
                where (@Name is null or Name like concat('%',@Name,'%')) and (@IdNumber is null or IdNumber like concat('%',@IdNumber,'%'))
                and (@CompanyName is null or CompanyName like concat('%',@CompanyName,'%'))", dto ?? new UserWhitelistPageDto(), dto, "CreateTime desc");

        /// <summary>
        /// Returns null when no whitelist row has this id.
        /// </summary>
        public UserWhitelistViewModel GetById(int id) => QueryFirst<UserWhitelistViewModel>("select * from UserWhitelist where Id=@id", new { id });
    }

    public class AccessControlRecordQueryService : PictureQueryServiceBase, IAccessControlRecordQueryService
    {
        /// <summary>
        /// The WHERE clause is part of Select, so callers may only append ordering. Devices are
        /// joined by DeviceId; records from an unknown device keep null equipment columns, and
        /// those records drop out once an EquipmentName filter is set.
        /// </summary>
        private const string Select = @"select r.Id, r.DeviceId, e.Name EquipmentName, e.BelongingGate, e.EntranceAndExit, r.EmployeeNo, r.RecordDate,
            r.RemoteHostAddress, r.Picture from AccessControlRecord r left join FaceEquipment e on e.DeviceId=r.DeviceId
            where (@EmployeeNo is null or r.EmployeeNo like concat('%',@EmployeeNo,'%')) and (@EquipmentName is null or e.Name like concat('%',@EquipmentName,'%'))
            and (@StartTime is null or r.RecordDate>=@StartTime) and (@EndTime is null or r.RecordDate<=@EndTime)";

        public AccessControlRecordQueryService(IFileOperator fileOperator) : base(fileOperator)
        {
        }

        /// <summary>
        /// Records are paged newest first by RecordDate.
        /// </summary>
        public AccessControlRecordPaginationViewModel GetRecordByPage(AccessControlRecordPageDto dto) =>
            Page<AccessControlRecordPaginationViewModel, AccessControlRecordViewModel>(Select, dto ?? new AccessControlRecordPageDto(), dto, "RecordDate desc");

        /// <summary>
        /// Reads only the Picture column of the record and passes it to Picture, which raises
        /// KeyNotFoundException when the column is empty.
        /// </summary>
        public PictureViewModel GetRecordPicture(int recordId) =>
            Picture(QueryFirst<string>("select Picture from AccessControlRecord where Id=@recordId", new { recordId }), "门禁记录照片不存在");

        public MemoryStream Export(AccessControlRecordPageDto dto)
        {
            // Exports every record matching the filters, newest first; a null DTO exports all
            // records.
            var rows = Query<AccessControlRecordViewModel>(Select + " order by r.RecordDate desc", dto ?? new AccessControlRecordPageDto());
            // Unlike the entry application export, the gate column here is the raw BelongingGate
            // code, not a dictionary name.
            return ExcelHelper.Write(new[] { "设备编号", "设备名称", "所属门", "人员编号", "记录时间", "设备地址" },
                rows.Select(r => new object[] { r.DeviceId, r.EquipmentName, r.BelongingGate, r.EmployeeNo, r.RecordDate, r.RemoteHostAddress }));
        }
    }

    public class AttendanceRecordQueryService : QueryServiceBase, IAttendanceRecordQueryService
    {
        /// <summary>
        /// Number and name match as substrings; type, source and sync flag must match exactly; both
        /// time bounds are inclusive.
        /// </summary>
        private const string Select = @"select * from AttendanceRecord
            where (@EmployeeNo is null or EmployeeNo like concat('%',@EmployeeNo,'%')) and (@EmployeeName is null or EmployeeName like concat('%',@EmployeeName,'%'))
            and (@AttendanceType is null or AttendanceType=@AttendanceType) and (@DataSource is null or DataSource=@DataSource)
            and (@IsSynced is null or IsSynced=@IsSynced) and (@StartTime is null or AttendanceTime>=@StartTime) and (@EndTime is null or AttendanceTime<=@EndTime)";

        public AttendanceRecordPaginationViewModel GetAttendanceRecordByPage(AttendanceRecordByPageDto dto) =>
            Page<AttendanceRecordPaginationViewModel, AttendanceRecordViewModel>(Select, dto ?? new AttendanceRecordByPageDto(), dto, "AttendanceTime desc");

        /// <summary>
        /// The record id is a string, not an integer.
        /// </summary>
        public AttendanceRecordViewModel GetAttendanceRecordById(string aggregateRootId) =>
            QueryFirst<AttendanceRecordViewModel>("select * from AttendanceRecord where Id=@aggregateRootId", new { aggregateRootId });

        public MemoryStream Export(AttendanceRecordByPageDto dto)
        {
            // A null DTO exports every attendance record, newest first.
            var rows = Query<AttendanceRecordViewModel>(Select + " order by AttendanceTime desc", dto ?? new AttendanceRecordByPageDto());
            // The first type label is used for OnDuty and the second for any other value; likewise
            // the first source label for Manual and the second otherwise, and IsSynced becomes a
            // yes or no label.
            return ExcelHelper.Write(new[] { "工号", "姓名", "考勤类型", "数据来源", "考勤时间", "设备编号", "已同步ERP", "备注" },
                rows.Select(r => new object[] { r.EmployeeNo, r.EmployeeName, r.AttendanceType == AttendanceType.OnDuty ? "上班" : "下班",
                    r.DataSource == DataSource.Manual ? "手动" : "自动", r.AttendanceTime, r.DeviceId, r.IsSynced ? "是" : "否", r.Remark }));
        }
    }
}

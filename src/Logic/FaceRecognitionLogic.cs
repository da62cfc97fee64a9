using System;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.UpdateRepository;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class EntryApplicationLogic : LogicBase, IEntryApplicationLogic
    {
        private readonly IUpdateRepository<EntryApplication> _applications;
        private readonly IUpdateRepository<EntryApplicationDriver> _drivers;
        private readonly IUpdateRepository<EntryApplicationPlate> _plates;
        private readonly IUpdateRepository<Company> _companies;

        public EntryApplicationLogic(IUpdateRepository<EntryApplication> applications, IUpdateRepository<EntryApplicationDriver> drivers,
            IUpdateRepository<EntryApplicationPlate> plates, IUpdateRepository<Company> companies)
        {
            _applications = applications;
            _drivers = drivers;
            _plates = plates;
            _companies = companies;
        }

        private EntryApplication Get(string aggregateId)
        {
            var application = _applications.Find("AggregateRootId=@aggregateId", new { aggregateId }).FirstOrDefault();
            Require(application != null, "进厂申请不存在");
            return application;
        }

        public void DeleteEntryApplication(string aggregateId)
        {
            var application = Get(aggregateId);
            _drivers.Execute("delete from EntryApplicationDriver where EntryApplicationId=@Id", application);
            _plates.Execute("delete from EntryApplicationPlate where EntryApplicationId=@Id", application);
            _applications.Delete(application.Id);
            Record(aggregateId, "DeleteEntryApplication");
        }

        /// <summary>
        /// Sends the application's drivers to the face devices again: the terminals pick up what is not sent.
        /// </summary>
        public void ReIssueDriverInformation(string aggregateId)
        {
            var application = Get(aggregateId);
            _drivers.Execute("update EntryApplicationDriver set FaceSendStatus=@NotSent where EntryApplicationId=@Id",
                new { application.Id, NotSent = FaceSendStatus.NotSent });
            Record(aggregateId, "ReIssueDriverInformation");
        }

        public void EditWeiXin(EditEntryApplicationWeiXinCommand command)
        {
            Require(command != null, "进厂申请不能为空");
            var company = _companies.Get(command.CompanyId);
            Require(company != null, "物流公司不存在");
            Require(command.Drivers != null && command.Drivers.Any(), "司机不能为空");
            Require(command.Drivers.All(d => !string.IsNullOrWhiteSpace(d.DriverName) && !string.IsNullOrWhiteSpace(d.IdNumber)), "司机姓名和身份证号不能为空");
            Require(command.Days > 0, "进厂天数必须大于0");
            var application = string.IsNullOrEmpty(command.AggregateRootId)
                ? new EntryApplication { AggregateRootId = Guid.NewGuid().ToString("N"), CreateTime = DateTime.Now }
                : Get(command.AggregateRootId);
            application.WeChatUserId = command.WeChatUserId;
            application.CompanyId = company.Id;
            application.CompanyName = company.Name;
            application.EntryType = command.EntryType;
            application.EntryGate = command.EntryGate;
            application.EntryDate = command.EntryDate.Date;
            application.EntryPeriod = command.EntryPeriod;
            application.Days = command.Days;
            application.Reason = command.Reason;
            if (application.Id == 0)
                _applications.Insert(application);
            else
            {
                _applications.Update(application);
                _drivers.Execute("delete from EntryApplicationDriver where EntryApplicationId=@Id", application);
                _plates.Execute("delete from EntryApplicationPlate where EntryApplicationId=@Id", application);
            }
            foreach (var d in command.Drivers)
                _drivers.Insert(new EntryApplicationDriver { EntryApplicationId = application.Id, DriverName = d.DriverName, IdNumber = d.IdNumber, Phone = d.Phone });
            foreach (var plateNo in (command.PlateNos ?? new System.Collections.Generic.List<string>()).Where(p => !string.IsNullOrWhiteSpace(p)).Distinct())
                _plates.Insert(new EntryApplicationPlate { EntryApplicationId = application.Id, PlateNo = plateNo });
            Record(command);
        }
    }

    public class FaceEquipmentLogic : LogicBase, IFaceEquipmentLogic
    {
        private readonly IUpdateRepository<FaceEquipment> _equipments;

        public FaceEquipmentLogic(IUpdateRepository<FaceEquipment> equipments)
        {
            _equipments = equipments;
        }

        private FaceEquipment Get(int id)
        {
            var equipment = _equipments.Get(id);
            Require(equipment != null, "人脸设备不存在");
            return equipment;
        }

        private void Check(AddFaceEquipmentCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.DeviceId) && !string.IsNullOrWhiteSpace(command.Name), "设备编号和名称不能为空");
            Require(Enum.IsDefined(typeof(EquipmentType), command.EquipmentType), "门类型不正确");
            Require(Enum.IsDefined(typeof(EntranceAndExit), command.EntranceAndExit), "出入门不正确");
            Require(!_equipments.Find("DeviceId=@DeviceId and Id<>@id", new { command.DeviceId, id }).Any(), "设备编号已存在");
        }

        private static void Copy(AddFaceEquipmentCommand command, FaceEquipment equipment)
        {
            equipment.DeviceId = command.DeviceId;
            equipment.Name = command.Name;
            equipment.EquipmentType = command.EquipmentType;
            equipment.EntranceAndExit = command.EntranceAndExit;
            equipment.BelongingGate = command.BelongingGate;
            equipment.RemoteHostAddress = command.RemoteHostAddress;
            equipment.Port = command.Port;
            equipment.Remark = command.Remark;
        }

        public void Add(AddFaceEquipmentCommand command)
        {
            Check(command, 0);
            var equipment = new FaceEquipment { CreateTime = DateTime.Now };
            Copy(command, equipment);
            _equipments.Insert(equipment);
            Record(command);
        }

        public void Update(UpdateFaceEquipmentCommand command)
        {
            Check(command, command?.Id ?? 0);
            var equipment = Get(command.Id);
            Copy(command, equipment);
            _equipments.Update(equipment);
            Record(command);
        }

        public void Delete(DeleteFaceEquipmentCommand command)
        {
            Require(command != null, "人脸设备不存在");
            Get(command.Id);
            _equipments.Execute("delete from FaceSend where FaceEquipmentId=@Id", command);
            _equipments.Delete(command.Id);
            Record(command);
        }

        public void UnbindFaceEquipment(int id)
        {
            var equipment = Get(id);
            equipment.LaneId = null;
            _equipments.Update(equipment);
            Record(id.ToString(), "UnbindFaceEquipment");
        }

        public void bindFaceEquipment(BindingFaceEquipmentCommand command)
        {
            Require(command != null, "人脸设备不存在");
            var equipment = Get(command.FaceEquipmentId);
            Require(equipment.LaneId == null || equipment.LaneId == command.LaneId, "人脸设备已绑定其他通道");
            equipment.LaneId = command.LaneId;
            _equipments.Update(equipment);
            Record(command);
        }
    }

    public class FaceLibraryLogic : LogicBase, IFaceLibraryLogic
    {
        private readonly IUpdateRepository<FaceLibrary> _faces;
        private readonly IFileOperator _fileOperator;

        public FaceLibraryLogic(IUpdateRepository<FaceLibrary> faces, IFileOperator fileOperator)
        {
            _faces = faces;
            _fileOperator = fileOperator;
        }

        public void Add(AddFaceLibraryCommand command)
        {
            Save(command?.WeChatUserId ?? 0, command?.FacePicture, VerificationStatus.Unverified);
            Record(command);
        }

        /// <summary>
        /// The picture must be in the store; the user's entry takes it, passes and is queued to every device.
        /// </summary>
        public void Verification(VerificationFacePhotoCommand command)
        {
            var face = Save(command?.WeChatUserId ?? 0, command?.FacePicture, VerificationStatus.Passed);
            Send(face);
            Record(command);
        }

        private FaceLibrary Save(int weChatUserId, string facePicture, VerificationStatus status)
        {
            Require(!string.IsNullOrWhiteSpace(facePicture), "人脸图片不能为空");
            _fileOperator.ReadFileStream(facePicture);
            var face = _faces.Find("WeChatUserId=@weChatUserId", new { weChatUserId }).FirstOrDefault()
                ?? new FaceLibrary { WeChatUserId = weChatUserId, CreateTime = DateTime.Now };
            face.FacePicture = facePicture;
            face.VerificationStatus = status;
            face.FaceSendStatus = FaceSendStatus.NotSent;
            if (face.Id == 0)
                _faces.Insert(face);
            else
                _faces.Update(face);
            return face;
        }

        private FaceLibrary Get(int id)
        {
            var face = _faces.Get(id);
            Require(face != null, "人脸图片不存在");
            return face;
        }

        /// <summary>Every device gets the picture anew: its send state on each is set to not sent.</summary>
        private void Send(FaceLibrary face)
        {
            _faces.Execute(@"delete from FaceSend where FaceLibraryId=@Id;
                insert into FaceSend (FaceLibraryId, FaceEquipmentId, FaceSendStatus, UpdateTime) select @Id, Id, 0, now() from FaceEquipment;
                update FaceLibrary set FaceSendStatus=0 where Id=@Id", face);
        }

        public void Delete(int id)
        {
            Get(id);
            _faces.Execute("delete from FaceSend where FaceLibraryId=@id", new { id });
            _faces.Delete(id);
            Record(id.ToString(), "DeleteFaceLibrary");
        }

        public void Reissue(int faceLibraryId)
        {
            var face = Get(faceLibraryId);
            Require(face.VerificationStatus == VerificationStatus.Passed, "人脸图片未通过校验");
            Send(face);
            Record(faceLibraryId.ToString(), "ReissueFaceLibrary");
        }
    }

    public class UserWhitelistLogic : LogicBase, IUserWhitelistLogic
    {
        private readonly IUpdateRepository<UserWhitelist> _whitelist;

        public UserWhitelistLogic(IUpdateRepository<UserWhitelist> whitelist)
        {
            _whitelist = whitelist;
        }

        public void Add(AddUserWhitelistCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name) && !string.IsNullOrWhiteSpace(command.IdNumber), "姓名和身份证号不能为空");
            Require(!_whitelist.Find("IdNumber=@IdNumber", command).Any(), "该身份证号已在白名单中");
            _whitelist.Insert(new UserWhitelist
            {
                Name = command.Name, IdNumber = command.IdNumber, Phone = command.Phone, CompanyName = command.CompanyName,
                Remark = command.Remark, CreateTime = DateTime.Now
            });
            Record(command);
        }

        public void Remove(int id)
        {
            Require(_whitelist.Delete(id) > 0, "白名单不存在");
            Record(id.ToString(), "RemoveUserWhitelist");
        }
    }

    public class AccessControlRecordLogic : LogicBase, IAccessControlRecordLogic
    {
        private readonly IUpdateRepository<AccessControlRecord> _records;
        private readonly IFileOperator _fileOperator;

        public AccessControlRecordLogic(IUpdateRepository<AccessControlRecord> records, IFileOperator fileOperator)
        {
            _records = records;
            _fileOperator = fileOperator;
        }

        public void Add(AddAccessControlRecordCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.DeviceId), "设备编号不能为空");
            _records.Insert(new AccessControlRecord
            {
                DeviceId = command.DeviceId, EmployeeNo = command.EmployeeNo, RecordDate = command.RecordDate,
                RemoteHostAddress = command.RemoteHostAddress, CreateTime = DateTime.Now,
                Picture = command.PictureData == null ? null : _fileOperator.CompressAndUploadImageStream(command.PictureData, ".jpg", FileOperator.Snap)
            });
            Record(new { command.DeviceId, command.EmployeeNo, command.RecordDate, command.RemoteHostAddress }, command.GetType().Name);
        }
    }

    public class AttendanceRecordLogic : LogicBase, IAttendanceRecordLogic
    {
        private readonly IUpdateRepository<AttendanceRecord> _records;

        public AttendanceRecordLogic(IUpdateRepository<AttendanceRecord> records)
        {
            _records = records;
        }

        public void InsertAttendanceRecord(AddAttendanceRecordCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.EmployeeNo), "工号不能为空");
            Require(Enum.IsDefined(typeof(AttendanceType), command.AttendanceType), "考勤类型不正确");
            Require(Enum.IsDefined(typeof(DataSource), command.DataSource), "数据来源不正确");
            _records.Insert(new AttendanceRecord
            {
                EmployeeNo = command.EmployeeNo, EmployeeName = command.EmployeeName, AttendanceType = command.AttendanceType,
                DataSource = command.DataSource, AttendanceTime = command.AttendanceTime ?? DateTime.Now, DeviceId = command.DeviceId,
                Remark = command.Remark, CreateTime = DateTime.Now
            });
            Record(command);
        }
    }

    public partial class ErpLogic : LogicBase, IErpLogic
    {
        private static readonly UpdateRepository<AttendanceRecord> AttendanceRecords = new UpdateRepository<AttendanceRecord>();
        private static readonly IErpProxy Erp = new ErpProxy();

        /// <summary>
        /// Writes the attendance records not yet sent into the ERP's attendance table and marks them sent.
        /// </summary>
        public void SyncAttendance()
        {
            var records = AttendanceRecords.Find("IsSynced=0");
            if (records.Count == 0)
                return;
            Erp.InsertAttendanceRecords(records);
            AttendanceRecords.Execute("update AttendanceRecord set IsSynced=1, SyncTime=now() where Id in @Ids", new { Ids = records.Select(r => r.Id) });
            Record(string.Join(",", records.Select(r => r.Id)), "SyncAttendance");
        }
    }
}

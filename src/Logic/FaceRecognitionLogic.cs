/*
 * Holds the operations behind site entry: entry applications with their drivers and plates, face
 * devices and their lane binding, the face picture library and its delivery to devices, an
 * identity-number whitelist, and the access and attendance records that terminals report. Each
 * class checks its input with Require, writes through its repositories, and ends with Record of
 * the request. Multi-table deletes and bulk updates use raw SQL. Face delivery is tracked in
 * FaceSend rows, one per picture and device. FaceEquipmentLogic and FaceLibraryLogic each delete
 * these rows when their side of the pair is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>
    /// An application is always written whole. EditWeiXin both creates and edits, and a delete
    /// removes the drivers and plates together with the application.
    /// </summary>
    public class EntryApplicationLogic : LogicBase, IEntryApplicationLogic
    {
        /// <summary>
        /// Clears both child tables by the application's Id. Editing runs this text alone, while
        /// deleting appends the parent delete so the children go first.
        /// </summary>
        private const string DeleteDriversAndPlates =
            "delete from EntryApplicationDriver where EntryApplicationId=@Id; delete from EntryApplicationPlate where EntryApplicationId=@Id;";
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
            _applications.Execute(DeleteDriversAndPlates + "delete from EntryApplication where Id=@Id", Get(aggregateId));
            Record(aggregateId, "DeleteEntryApplication");
        }

        /// <summary>The terminals send again the drivers that are not sent (0).</summary>
        public void ReIssueDriverInformation(string aggregateId)
        {
            // Resets every driver of the application to 0, whatever each driver's current state.
            _drivers.Execute("update EntryApplicationDriver set FaceSendStatus=0 where EntryApplicationId=@Id", Get(aggregateId));
            Record(aggregateId, "ReIssueDriverInformation");
        }

        public void EditWeiXin(EditEntryApplicationWeiXinCommand command)
        {
            Require(command != null, "进厂申请不能为空");
            // The company must exist, and its name is copied onto the application. The stored name
            // is the company's name at the time of saving and does not follow later renames.
            var company = _companies.Get(command.CompanyId);
            Require(company != null, "物流公司不存在");
            Require(command.Drivers != null && command.Drivers.Any(), "司机不能为空");
            Require(command.Drivers.All(d => !string.IsNullOrWhiteSpace(d.DriverName) && !string.IsNullOrWhiteSpace(d.IdNumber)), "司机姓名和身份证号不能为空");
            Require(command.Days > 0, "进厂天数必须大于0");
            // A blank AggregateRootId means a new application. Any other value must name an
            // existing application, or Get fails.
            var isNew = string.IsNullOrEmpty(command.AggregateRootId);
            var application = command.CopyTo(isNew ? new EntryApplication { CreateTime = DateTime.Now } : Get(command.AggregateRootId));
            application.CompanyName = company.Name;
            // Only the date part is kept, and any time of day sent with it is dropped.
            application.EntryDate = command.EntryDate.Date;
            if (isNew)
            {
                // The N format gives 32 hex digits without hyphens.
                application.AggregateRootId = Guid.NewGuid().ToString("N");
                _applications.Insert(application);
            }
            else
            {
                _applications.Update(application);
                // An edit replaces the drivers and plates outright. The old child rows are deleted
                // and the request's lists are inserted again, so a driver left out of the request
                // is removed.
                _applications.Execute(DeleteDriversAndPlates, application);
            }
            foreach (var driver in command.Drivers)
                _drivers.Insert(driver.CopyTo(new EntryApplicationDriver { EntryApplicationId = application.Id }));
            // Blank plate numbers are skipped and repeats are inserted once. A null list adds no
            // plates. Distinct compares case-sensitively, so a1 and A1 both stay.
            foreach (var plateNo in (command.PlateNos ?? new List<string>()).Where(p => !string.IsNullOrWhiteSpace(p)).Distinct())
                _plates.Insert(new EntryApplicationPlate { EntryApplicationId = application.Id, PlateNo = plateNo });
            Record(command);
        }
    }

    /// <summary>
    /// Face devices are unique by DeviceId. Each device is bound to at most one lane.
    /// </summary>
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

        /// <summary>
        /// id is the row being edited, or 0 for an add. Excluding it lets an update keep its own
        /// DeviceId.
        /// </summary>
        private void Check(AddFaceEquipmentCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.DeviceId) && !string.IsNullOrWhiteSpace(command.Name), "设备编号和名称不能为空");
            // IsDefined rejects any number that has no named member in the enum.
            Require(Enum.IsDefined(typeof(EquipmentType), command.EquipmentType), "门类型不正确");
            Require(Enum.IsDefined(typeof(EntranceAndExit), command.EntranceAndExit), "出入门不正确");
            Require(!_equipments.Find("DeviceId=@DeviceId and Id<>@id", new { command.DeviceId, id }).Any(), "设备编号已存在");
        }

        public void Add(AddFaceEquipmentCommand command)
        {
            Check(command, 0);
            _equipments.Insert(command.CopyTo(new FaceEquipment { CreateTime = DateTime.Now }));
            Record(command);
        }

        public void Update(UpdateFaceEquipmentCommand command)
        {
            // Check's first Require covers a null command, and 0 is passed as its id in that case.
            Check(command, command?.Id ?? 0);
            _equipments.Update(command.CopyTo(Get(command.Id)));
            Record(command);
        }

        public void Delete(DeleteFaceEquipmentCommand command)
        {
            // Called only to confirm the device exists. The SQL then removes the device's FaceSend
            // rows before the device itself.
            Get(command?.Id ?? 0);
            _equipments.Execute("delete from FaceSend where FaceEquipmentId=@Id; delete from FaceEquipment where Id=@Id", command);
            Record(command);
        }

        public void UnbindFaceEquipment(int id)
        {
            // Unbinding a device that has no lane changes nothing but is still recorded.
            _equipments.Execute("update FaceEquipment set LaneId=null where Id=@Id", Get(id));
            Record(id.ToString(), "UnbindFaceEquipment");
        }

        public void bindFaceEquipment(BindingFaceEquipmentCommand command)
        {
            var equipment = Get(command?.FaceEquipmentId ?? 0);
            // Binding a device to the lane it already has passes, so a repeated bind is accepted.
            // A device bound to another lane must be unbound first.
            Require(equipment.LaneId == null || equipment.LaneId == command.LaneId, "人脸设备已绑定其他通道");
            _equipments.Execute("update FaceEquipment set LaneId=@LaneId where Id=@FaceEquipmentId", command);
            Record(command);
        }
    }

    /// <summary>
    /// Each WeChat user has one picture row. A picture is sent to devices only after it passes
    /// verification.
    /// </summary>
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
            Save(command, VerificationStatus.Unverified);
            Record(command);
        }

        /// <summary>The picture must be in the store; it passes and is queued to every device.</summary>
        public void Verification(VerificationFacePhotoCommand command)
        {
            Send(Save(command, VerificationStatus.Passed));
            Record(command);
        }

        private FaceLibrary Save(AddFaceLibraryCommand command, VerificationStatus status)
        {
            Require(!string.IsNullOrWhiteSpace(command?.FacePicture), "人脸图片不能为空");
            // Reads the picture from the file store only to check that it can be read. The stream
            // returned is not used.
            _fileOperator.ReadFileStream(command.FacePicture);
            // Looks up the row by WeChatUserId. An existing row is reused and overwritten, so a
            // new picture replaces the old one.
            var face = command.CopyTo(_faces.Find("WeChatUserId=@WeChatUserId", command).FirstOrDefault() ?? new FaceLibrary { CreateTime = DateTime.Now });
            face.VerificationStatus = status;
            // Every save resets the send state to not sent, including a plain Add that has not yet
            // passed verification.
            face.FaceSendStatus = FaceSendStatus.NotSent;
            // An Id of 0 marks a row that has not been stored yet.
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
            // Deleting and then inserting rebuilds one FaceSend row for each device that exists
            // now. A device added later gets no row until the next Send. Status 0 marks the
            // library row as not sent as well.
            _faces.Execute(@"delete from FaceSend where FaceLibraryId=@Id;
                insert into FaceSend (FaceLibraryId, FaceEquipmentId, FaceSendStatus, UpdateTime) select @Id, Id, 0, now() from FaceEquipment;
                update FaceLibrary set FaceSendStatus=0 where Id=@Id", face);
        }

        public void Delete(int id)
        {
            _faces.Execute("delete from FaceSend where FaceLibraryId=@Id; delete from FaceLibrary where Id=@Id", Get(id));
            Record(id.ToString(), "DeleteFaceLibrary");
        }

        public void Reissue(int faceLibraryId)
        {
            var face = Get(faceLibraryId);
            // Only a passed picture can be resent. An unverified picture goes through
            // Verification, which sends it itself.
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
            // No identity number may appear twice in the whitelist. Whether a match is found
            // depends on how the database compares IdNumber.
            Require(!_whitelist.Find("IdNumber=@IdNumber", command).Any(), "该身份证号已在白名单中");
            _whitelist.Insert(command.CopyTo(new UserWhitelist { CreateTime = DateTime.Now }));
            Record(command);
        }

        public void Remove(int id)
        {
            // Delete's row count decides whether the entry existed. Zero rows removed reports it
            // as missing, and nothing is read first.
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
            var record = command.CopyTo(new AccessControlRecord { CreateTime = DateTime.Now });
            // A missing picture is allowed and stored as null. Otherwise the bytes are compressed
            // and uploaded, and the value stored is whatever the upload returns.
            record.Picture = command.PictureData == null ? null : _fileOperator.CompressAndUploadImageStream(command.PictureData, ".jpg", FileOperator.Snap);
            _records.Insert(record);
            // The log leaves the picture's bytes out.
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
            // Both enums are checked by value, so numbers outside them are refused before anything
            // is written.
            Require(Enum.IsDefined(typeof(AttendanceType), command.AttendanceType), "考勤类型不正确");
            Require(Enum.IsDefined(typeof(DataSource), command.DataSource), "数据来源不正确");
            // A missing attendance time takes the server's current time. CreateTime comes from a
            // separate DateTime.Now call, so the two can differ slightly.
            _records.Insert(command.CopyTo(new AttendanceRecord { AttendanceTime = command.AttendanceTime ?? DateTime.Now, CreateTime = DateTime.Now }));
            Record(command);
        }
    }
}

/*
 * Manages the plate-recognition side of the site: lanes and their cameras, the black and white
 * plate lists, and the records the cameras produce. Every write goes through LogicBase: Require
 * refuses a broken rule with an ArgumentException before anything is stored, and Record logs the
 * command afterwards. Adds and updates share one Save per kind of row, in which a null id means
 * insert, and CopyTo moves the command's same-named fields onto the entity. Devices are matched by
 * DeviceId, which Save keeps unique, and that match is how a lane record finds its device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.LicensePlateRecognitionManagement;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>Each Save takes the id of an update, null for an add.</summary>
    public class LaneManagementLogic : LogicBase, ILaneManagementLogic
    {
        private readonly IUpdateRepository<Lane> _lanes;
        private readonly IUpdateRepository<LaneEquipment> _equipments;

        public LaneManagementLogic(IUpdateRepository<Lane> lanes, IUpdateRepository<LaneEquipment> equipments)
        {
            _lanes = lanes;
            _equipments = equipments;
        }

        /// <summary>
        /// A null id makes Save build a new lane; Update passes its command as an AddLaneCommand,
        /// and Save refuses a null command.
        /// </summary>
        public void Add(AddLaneCommand command) => Save(command, null);

        public void Update(UpdateLaneCommand command) => Save(command, command?.Id);

        /// <summary>Deletes the lane with its plate cameras; the face devices bound to it are unbound.</summary>
        public void Delete(int id)
        {
            Require(_lanes.Get(id) != null, "通道不存在");
            // Both statements run before the lane row is deleted, so no lane device is left behind
            // and no face device keeps the removed lane's id.
            _lanes.Execute("delete from LaneEquipment where LaneId=@id; update FaceEquipment set LaneId=null where LaneId=@id", new { id });
            _lanes.Delete(id);
            Record(id.ToString(), "DeleteLane");
        }

        public void AddLaneEquipment(AddLaneEquipmentCommand command) => Save(command, null);

        public void UpdateLaneEquipment(UpdateLaneEquipmentCommand command) => Save(command, command?.Id);

        public void DeleteLaneEquipment(int id)
        {
            // Delete's returned count decides the outcome: 0 rows means the id was unknown, and
            // the call is refused without a log entry.
            Require(_equipments.Delete(id) > 0, "通道设备不存在");
            Record(id.ToString(), "DeleteLaneEquipment");
        }

        private void Save(AddLaneCommand command, int? id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "通道名称不能为空");
            // Id<>@id lets an update keep its own name: renaming lane 7 to the name it already has
            // finds no other row. An add passes 0, so any lane with that name counts.
            Require(!_lanes.Find("Name=@Name and Id<>@id", new { command.Name, id = id ?? 0 }).Any(), "通道名称已存在");
            // An add starts a fresh lane stamped with the current time; an update loads the stored
            // lane and is refused on the next line if it is missing.
            var lane = id == null ? new Lane { CreateTime = DateTime.Now } : _lanes.Get(id);
            Require(lane != null, "通道不存在");
            command.CopyTo(lane);
            if (id == null) _lanes.Insert(lane); else _lanes.Update(lane);
            Record(command);
        }

        private void Save(AddLaneEquipmentCommand command, int? id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "设备名称不能为空");
            Require(!string.IsNullOrWhiteSpace(command.DeviceId), "设备编号不能为空");
            // Enum.IsDefined refuses a direction number that matches no EntranceAndExit member.
            Require(Enum.IsDefined(typeof(EntranceAndExit), command.Direction), "出入方向不正确");
            Require(_lanes.Get(command.LaneId) != null, "通道不存在");
            // The device number must be unique across all lanes, not only this one, which lets
            // LaneRecordLogic find a device by the number alone.
            Require(!_equipments.Find("DeviceId=@DeviceId and Id<>@id", new { command.DeviceId, id = id ?? 0 }).Any(), "设备编号已存在");
            var equipment = id == null ? new LaneEquipment { CreateTime = DateTime.Now } : _equipments.Get(id);
            Require(equipment != null, "通道设备不存在");
            command.CopyTo(equipment);
            if (id == null) _equipments.Insert(equipment); else _equipments.Update(equipment);
            Record(command);
        }
    }

    /// <summary>The white list and the black list: plates of LaneList told apart by ListType, each plate once in a list.</summary>
    public class LaneListLogic : LogicBase, ILaneBlackListLogic, ILaneWhiteListLogic
    {
        private readonly IUpdateRepository<LaneList> _lists;
        private readonly IUpdateRepository<Company> _companies;
        private readonly IUpdateRepository<WeChatUser> _weChatUsers;

        public LaneListLogic(IUpdateRepository<LaneList> lists, IUpdateRepository<Company> companies, IUpdateRepository<WeChatUser> weChatUsers)
        {
            _lists = lists;
            _companies = companies;
            _weChatUsers = weChatUsers;
        }

        /// <summary>
        /// Each public member fixes the list type, so the black and white lists share Save, Delete
        /// and their checks.
        /// </summary>
        public void Add(AddLaneBlackListCommand command) => Save(LaneListType.Black, command, command?.PlateNo, null);

        public void Update(EditBlackListCommand command) => Save(LaneListType.Black, command, command?.PlateNo, command?.Id);

        public void Delete(int id) => Delete(LaneListType.Black, id);

        public void AddLane(AddWhiteListCommand command) => Save(LaneListType.White, command, command?.PlateNo, null);

        public void UpdateLane(EditWhiteListCommand command) => Save(LaneListType.White, command, command?.PlateNo, command?.Id);

        public void DeleteLane(int id) => Delete(LaneListType.White, id);

        /// <summary>
        /// Adds the rows of a workbook (车牌号, 公司名称, 开始时间, 结束时间, 备注) to the white list;
        /// a row that breaks a rule refuses the whole file, naming its row.
        /// </summary>
        public void Import(Stream stream, string fileName)
        {
            // Every row is checked and built first, and inserts happen only after the whole file
            // has passed.
            var rows = ExcelHelper.Read(stream);
            Require(rows.Count > 0, "文件中没有数据");
            // The companies are loaded once so that each row's company name is matched in memory;
            // when names are duplicated, the first match wins.
            var companies = _companies.Find();
            var commands = new List<AddWhiteListCommand>();
            for (var i = 0; i < rows.Count; i++)
            {
                // Five nulls are appended so that a short row still has cells 0 to 4: a row
                // holding only a plate reads its other cells as null.
                var row = rows[i].Concat(new string[5]).ToArray();
                try
                {
                    var company = string.IsNullOrEmpty(row[1]) ? null : companies.FirstOrDefault(c => c.Name == row[1]);
                    Require(string.IsNullOrEmpty(row[1]) || company != null, $"公司{row[1]}不存在");
                    var command = new AddWhiteListCommand
                    {
                        PlateNo = row[0], CompanyId = company?.Id, StartTime = Time(row[2]), EndTime = Time(row[3]),
                        Remark = string.IsNullOrEmpty(row[4]) ? null : row[4]
                    };
                    Check(LaneListType.White, command.PlateNo, null, command);
                    // Plates are also compared with the rows already accepted from this file,
                    // because those rows are not stored yet and the check above can't see them.
                    Require(commands.All(c => c.PlateNo != command.PlateNo), $"车牌号{command.PlateNo}重复");
                    commands.Add(command);
                }
                catch (ArgumentException e)
                {
                    throw new ArgumentException($"第{i + 2}行：{e.Message}");
                }
            }
            foreach (var command in commands)
                _lists.Insert(command.CopyTo(new LaneList { ListType = LaneListType.White, CreateTime = DateTime.Now }));
            // A single log entry covers the import, holding the file name and the number of plates
            // added.
            Record(new { FileName = fileName, Count = commands.Count }, "ImportLaneWhiteList");
        }

        private static DateTime? Time(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            // TryParse uses the current culture's formats; text it can't read is refused, and the
            // message names that text.
            Require(DateTime.TryParse(text, out var time), $"时间{text}格式不正确");
            return time;
        }

        /// <summary>The rules of a plate; a white list command's company, WeChat user and times too.</summary>
        private void Check(LaneListType listType, string plateNo, int? id, AddWhiteListCommand white)
        {
            Require(!string.IsNullOrWhiteSpace(plateNo), "车牌号不能为空");
            // The same plate may appear in both lists, because uniqueness holds per ListType; an
            // update excludes its own row by id.
            Require(!_lists.Find("ListType=@listType and PlateNo=@plateNo and Id<>@id", new { listType, plateNo, id = id ?? 0 }).Any(), $"车牌号{plateNo}已在名单中");
            // Only a command that is an AddWhiteListCommand gets the company, WeChat user and time
            // checks below.
            if (white == null)
                return;
            Require(white.CompanyId == null || _companies.Get(white.CompanyId) != null, "公司不存在");
            Require(white.WeChatUserId == null || _weChatUsers.Get(white.WeChatUserId) != null, "微信用户不存在");
            // Either time may be missing, which gives an open-ended range; equal times pass.
            Require(white.StartTime == null || white.EndTime == null || white.StartTime <= white.EndTime, "开始时间不能晚于结束时间");
        }

        private void Save(LaneListType listType, object command, string plateNo, int? id)
        {
            Check(listType, plateNo, id, command as AddWhiteListCommand);
            // Existing also refuses an id whose row belongs to the other list.
            var item = id == null ? new LaneList { ListType = listType, CreateTime = DateTime.Now } : Existing(listType, id.Value);
            command.CopyTo(item);
            if (id == null) _lists.Insert(item); else _lists.Update(item);
            Record(command);
        }

        private void Delete(LaneListType listType, int id)
        {
            // Existing is called only for its check, so the black list's Delete can't remove a
            // white-list row.
            Existing(listType, id);
            _lists.Delete(id);
            Record(id.ToString(), "Delete" + listType + "LaneList");
        }

        private LaneList Existing(LaneListType listType, int id)
        {
            var item = _lists.Get(id);
            Require(item != null && item.ListType == listType, "名单不存在");
            return item;
        }
    }

    public class LaneRecordLogic : LogicBase, ILaneRecordLogic
    {
        private readonly ILaneRecordUpdateRepository _records;
        private readonly IUpdateRepository<LaneEquipment> _equipments;
        private readonly IFileOperator _fileOperator;

        public LaneRecordLogic(ILaneRecordUpdateRepository records, IUpdateRepository<LaneEquipment> equipments, IFileOperator fileOperator)
        {
            _records = records;
            _equipments = equipments;
            _fileOperator = fileOperator;
        }

        /// <summary>Stores a plate the camera of a lane device recognised, with its two pictures.</summary>
        public void Add(AddLaneRecordCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.PlateNo), "车牌号不能为空");
            // The camera's device id is matched against LaneEquipment.DeviceId, which
            // LaneManagementLogic keeps unique; an unknown device refuses the record.
            var equipment = _equipments.Find("DeviceId=@CarNoRecognitionDeviceId", new { command.CarNoRecognitionDeviceId }).FirstOrDefault();
            Require(equipment != null, "通道设备不存在：" + command.CarNoRecognitionDeviceId);
            // The initializer's values are set before CopyTo runs, so a command property with the
            // same name and type would replace them.
            _records.Insert(command.CopyTo(new LaneRecord
            {
                LaneEquipmentId = equipment.Id, CameraPicture = Upload(command.CameraPictureData), PlateNoPicture = Upload(command.PlateNoPictureData)
            }));
            Record(command);
        }

        /// <summary>Adds to a record the face recognition that confirmed its driver, with the face picture.</summary>
        public void Update(EditLaneRecordCommand command)
        {
            var record = command == null ? null : _records.Get(command.Id);
            Require(record != null, "通道记录不存在");
            command.CopyTo(record);
            // The face picture is uploaded, through the separate face upload call, only when
            // picture data was sent.
            if (command.FacePictureData != null)
                record.FacePicture = _fileOperator.UploadFaceFileStream(command.FacePictureData, ".jpg");
            _records.Update(record);
            Record(command);
        }

        /// <summary>
        /// When no data is sent, the picture path is null and nothing is uploaded.
        /// </summary>
        private string Upload(byte[] data) => data == null ? null : _fileOperator.UploadFileStream(data, ".jpg");
    }
}

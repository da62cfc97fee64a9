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
    public class LaneManagementLogic : LogicBase, ILaneManagementLogic
    {
        private readonly IUpdateRepository<Lane> _lanes;
        private readonly IUpdateRepository<LaneEquipment> _equipments;

        public LaneManagementLogic(IUpdateRepository<Lane> lanes, IUpdateRepository<LaneEquipment> equipments)
        {
            _lanes = lanes;
            _equipments = equipments;
        }

        public void Add(AddLaneCommand command)
        {
            CheckLane(command, 0);
            _lanes.Insert(new Lane { Name = command.Name, Remark = command.Remark, CreateTime = DateTime.Now });
            Record(command);
        }

        public void Update(UpdateLaneCommand command)
        {
            CheckLane(command, command?.Id ?? 0);
            var lane = _lanes.Get(command.Id);
            Require(lane != null, "通道不存在");
            lane.Name = command.Name;
            lane.Remark = command.Remark;
            _lanes.Update(lane);
            Record(command);
        }

        /// <summary>
        /// Deletes the lane with its plate cameras; the face devices bound to it are unbound.
        /// </summary>
        public void Delete(int id)
        {
            Require(_lanes.Get(id) != null, "通道不存在");
            _lanes.Execute("delete from LaneEquipment where LaneId=@id; update FaceEquipment set LaneId=null where LaneId=@id", new { id });
            _lanes.Delete(id);
            Record(id.ToString(), "DeleteLane");
        }

        public void AddLaneEquipment(AddLaneEquipmentCommand command)
        {
            CheckEquipment(command, 0);
            var equipment = new LaneEquipment { CreateTime = DateTime.Now };
            Fill(equipment, command);
            _equipments.Insert(equipment);
            Record(command);
        }

        public void UpdateLaneEquipment(UpdateLaneEquipmentCommand command)
        {
            CheckEquipment(command, command?.Id ?? 0);
            var equipment = _equipments.Get(command.Id);
            Require(equipment != null, "通道设备不存在");
            Fill(equipment, command);
            _equipments.Update(equipment);
            Record(command);
        }

        public void DeleteLaneEquipment(int id)
        {
            Require(_equipments.Delete(id) > 0, "通道设备不存在");
            Record(id.ToString(), "DeleteLaneEquipment");
        }

        private void CheckLane(AddLaneCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "通道名称不能为空");
            Require(!_lanes.Find("Name=@Name and Id<>@id", new { command.Name, id }).Any(), "通道名称已存在");
        }

        private void CheckEquipment(AddLaneEquipmentCommand command, int id)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "设备名称不能为空");
            Require(!string.IsNullOrWhiteSpace(command.DeviceId), "设备编号不能为空");
            Require(Enum.IsDefined(typeof(EntranceAndExit), command.Direction), "出入方向不正确");
            Require(_lanes.Get(command.LaneId) != null, "通道不存在");
            Require(!_equipments.Find("DeviceId=@DeviceId and Id<>@id", new { command.DeviceId, id }).Any(), "设备编号已存在");
        }

        private static void Fill(LaneEquipment equipment, AddLaneEquipmentCommand command)
        {
            equipment.LaneId = command.LaneId;
            equipment.Name = command.Name;
            equipment.DeviceId = command.DeviceId;
            equipment.RemoteHostAddress = command.RemoteHostAddress;
            equipment.Port = command.Port;
            equipment.Direction = command.Direction;
            equipment.Remark = command.Remark;
        }
    }

    /// <summary>
    /// The white list and the black list: plates of LaneList, each plate once in a list.
    /// </summary>
    public abstract class LaneListLogicBase : LogicBase
    {
        protected readonly IUpdateRepository<LaneList> Lists;
        private readonly LaneListType _listType;

        protected LaneListLogicBase(IUpdateRepository<LaneList> lists, LaneListType listType)
        {
            Lists = lists;
            _listType = listType;
        }

        protected void CheckPlate(string plateNo, int id)
        {
            Require(!string.IsNullOrWhiteSpace(plateNo), "车牌号不能为空");
            Require(!Lists.Find("ListType=@ListType and PlateNo=@plateNo and Id<>@id", new { ListType = _listType, plateNo, id }).Any(),
                $"车牌号{plateNo}已在名单中");
        }

        protected LaneList Existing(int id)
        {
            var item = Lists.Get(id);
            Require(item != null && item.ListType == _listType, "名单不存在");
            return item;
        }

        protected void Remove(int id)
        {
            Existing(id);
            Lists.Delete(id);
            Record(id.ToString(), "Delete" + _listType + "LaneList");
        }
    }

    public class LaneBlackListLogic : LaneListLogicBase, ILaneBlackListLogic
    {
        public LaneBlackListLogic(IUpdateRepository<LaneList> lists) : base(lists, LaneListType.Black)
        {
        }

        public void Add(AddLaneBlackListCommand command)
        {
            CheckPlate(command?.PlateNo, 0);
            Lists.Insert(new LaneList { ListType = LaneListType.Black, PlateNo = command.PlateNo, Remark = command.Remark, CreateTime = DateTime.Now });
            Record(command);
        }

        public void Update(EditBlackListCommand command)
        {
            CheckPlate(command?.PlateNo, command?.Id ?? 0);
            var item = Existing(command.Id);
            item.PlateNo = command.PlateNo;
            item.Remark = command.Remark;
            Lists.Update(item);
            Record(command);
        }

        public void Delete(int id)
        {
            Remove(id);
        }
    }

    public class LaneWhiteListLogic : LaneListLogicBase, ILaneWhiteListLogic
    {
        private static readonly string[] ImportHeaders = { "车牌号", "公司名称", "开始时间", "结束时间", "备注" };
        private readonly IUpdateRepository<Company> _companies;
        private readonly IUpdateRepository<WeChatUser> _weChatUsers;

        public LaneWhiteListLogic(IUpdateRepository<LaneList> lists, IUpdateRepository<Company> companies,
            IUpdateRepository<WeChatUser> weChatUsers) : base(lists, LaneListType.White)
        {
            _companies = companies;
            _weChatUsers = weChatUsers;
        }

        public void AddLane(AddWhiteListCommand command)
        {
            Check(command, 0);
            var item = new LaneList { ListType = LaneListType.White, CreateTime = DateTime.Now };
            Fill(item, command);
            Lists.Insert(item);
            Record(command);
        }

        public void UpdateLane(EditWhiteListCommand command)
        {
            Check(command, command?.Id ?? 0);
            var item = Existing(command.Id);
            Fill(item, command);
            Lists.Update(item);
            Record(command);
        }

        public void DeleteLane(int id)
        {
            Remove(id);
        }

        /// <summary>
        /// Adds the rows of a workbook (车牌号, 公司名称, 开始时间, 结束时间, 备注) to the white list;
        /// a row that breaks a rule refuses the whole file, naming its row.
        /// </summary>
        public void Import(Stream stream, string fileName)
        {
            var rows = ExcelHelper.Read(stream);
            Require(rows.Count > 0, "文件中没有数据");
            var companies = _companies.Find();
            var commands = new List<AddWhiteListCommand>();
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i].Concat(new string[ImportHeaders.Length]).ToArray();
                try
                {
                    var company = string.IsNullOrEmpty(row[1]) ? null : companies.FirstOrDefault(c => c.Name == row[1]);
                    Require(string.IsNullOrEmpty(row[1]) || company != null, $"公司{row[1]}不存在");
                    var command = new AddWhiteListCommand
                    {
                        PlateNo = row[0], CompanyId = company?.Id, StartTime = Time(row[2]), EndTime = Time(row[3]),
                        Remark = string.IsNullOrEmpty(row[4]) ? null : row[4]
                    };
                    Check(command, 0);
                    Require(commands.All(c => c.PlateNo != command.PlateNo), $"车牌号{command.PlateNo}重复");
                    commands.Add(command);
                }
                catch (ArgumentException e)
                {
                    throw new ArgumentException($"第{i + 2}行：{e.Message}");
                }
            }
            foreach (var command in commands)
            {
                var item = new LaneList { ListType = LaneListType.White, CreateTime = DateTime.Now };
                Fill(item, command);
                Lists.Insert(item);
            }
            Record(new { FileName = fileName, Count = commands.Count }, "ImportLaneWhiteList");
        }

        private static DateTime? Time(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            Require(DateTime.TryParse(text, out var time), $"时间{text}格式不正确");
            return time;
        }

        private void Check(AddWhiteListCommand command, int id)
        {
            CheckPlate(command?.PlateNo, id);
            Require(command.CompanyId == null || _companies.Get(command.CompanyId) != null, "公司不存在");
            Require(command.WeChatUserId == null || _weChatUsers.Get(command.WeChatUserId) != null, "微信用户不存在");
            Require(command.StartTime == null || command.EndTime == null || command.StartTime <= command.EndTime, "开始时间不能晚于结束时间");
        }

        private static void Fill(LaneList item, AddWhiteListCommand command)
        {
            item.PlateNo = command.PlateNo;
            item.CompanyId = command.CompanyId;
            item.WeChatUserId = command.WeChatUserId;
            item.StartTime = command.StartTime;
            item.EndTime = command.EndTime;
            item.Remark = command.Remark;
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

        /// <summary>
        /// Stores a plate the camera of a lane device recognised, with its two pictures.
        /// </summary>
        public void Add(AddLaneRecordCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.PlateNo), "车牌号不能为空");
            var equipment = _equipments.Find("DeviceId=@CarNoRecognitionDeviceId", new { command.CarNoRecognitionDeviceId }).FirstOrDefault();
            Require(equipment != null, "通道设备不存在：" + command.CarNoRecognitionDeviceId);
            _records.Insert(new LaneRecord
            {
                LaneEquipmentId = equipment.Id,
                CarNoRecognitionDeviceId = command.CarNoRecognitionDeviceId,
                PlateNo = command.PlateNo,
                RecordDate = command.RecordDate,
                EntryApplicationId = command.EntryApplicationId,
                EmployeeNo = command.EmployeeNo,
                CameraPicture = Upload(command.CameraPictureData),
                PlateNoPicture = Upload(command.PlateNoPictureData)
            });
            Record(new { command.CarNoRecognitionDeviceId, command.PlateNo, command.RecordDate, command.EntryApplicationId, command.EmployeeNo }, nameof(AddLaneRecordCommand));
        }

        /// <summary>
        /// Adds to a record the face recognition that confirmed its driver, with the face picture.
        /// </summary>
        public void Update(EditLaneRecordCommand command)
        {
            var record = command == null ? null : _records.Get(command.Id);
            Require(record != null, "通道记录不存在");
            record.FaceEquipmentId = command.FaceEquipmentId;
            record.EmployeeNo = command.EmployeeNo;
            record.FaceRecognitionTime = command.FaceRecognitionTime;
            record.FacePicture = command.FacePictureData == null ? record.FacePicture : _fileOperator.UploadFaceFileStream(command.FacePictureData, ".jpg");
            _records.Update(record);
            Record(new { command.Id, command.FaceEquipmentId, command.EmployeeNo, command.FaceRecognitionTime }, nameof(EditLaneRecordCommand));
        }

        private string Upload(byte[] data)
        {
            return data == null ? null : _fileOperator.UploadFileStream(data, ".jpg");
        }
    }
}

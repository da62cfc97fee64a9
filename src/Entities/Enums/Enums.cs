/*
 * Enumerations used by the entities and commands, each member carrying a Chinese display name in
 * its Description attribute. Every value is set explicitly, so reordering the members does not
 * change the numbers.
 */
using System.ComponentModel;

namespace NordeFen.UnattendedWeighing.Entities.Enums
{
    /// <summary>门类型</summary>
    public enum EquipmentType
    {
        /// <summary>
        /// This enum starts at 1, so its default value 0 matches no member; the same holds for
        /// every enum here that starts at 1.
        /// </summary>
        [Description("人行门")] PedestrianGate = 1,
        [Description("车行门")] VehicleGate = 2
    }

    /// <summary>出入门</summary>
    public enum EntranceAndExit
    {
        [Description("入口")] Entrance = 1,
        [Description("出口")] Exit = 2
    }

    /// <summary>微信用户类型</summary>
    public enum WeChatUserType
    {
        [Description("司机")] Driver = 1,
        [Description("供应商")] Supplier = 2,
        [Description("客户")] Customer = 3,
        [Description("员工")] Employee = 4
    }

    /// <summary>验证状态</summary>
    public enum VerificationStatus
    {
        /// <summary>
        /// Starts at 0, so a record whose status is never set reads as Unverified.
        /// </summary>
        [Description("未验证")] Unverified = 0,
        [Description("验证通过")] Passed = 1,
        [Description("验证失败")] Failed = 2
    }

    /// <summary>地磅识别类型</summary>
    public enum WeighbridgeType
    {
        [Description("环昆")] HuanKun = 1,
        [Description("采购")] Purchase = 2,
        [Description("销售")] Sale = 3
    }

    /// <summary>地磅连接类型</summary>
    public enum ConnectionType
    {
        [Description("串口")] SerialPort = 1,
        [Description("网络")] Network = 2
    }

    /// <summary>下发人脸状态</summary>
    public enum FaceSendStatus
    {
        /// <summary>
        /// Likewise 0 is NotSent, the default of a fresh FaceLibrary or EntryApplicationDriver.
        /// </summary>
        [Description("未下发")] NotSent = 0,
        [Description("下发成功")] Succeeded = 1,
        [Description("下发失败")] Failed = 2
    }

    /// <summary>复核状态</summary>
    public enum ReviewStatus
    {
        /// <summary>
        /// 0 is NotReviewed, the default value.
        /// </summary>
        [Description("未复核")] NotReviewed = 0,
        [Description("复核通过")] Passed = 1,
        [Description("复核不通过")] Rejected = 2
    }

    /// <summary>人员考勤类型</summary>
    public enum AttendanceType
    {
        [Description("上班")] OnDuty = 1,
        [Description("下班")] OffDuty = 2
    }

    /// <summary>操作类型</summary>
    public enum DataSource
    {
        /// <summary>
        /// AddAttendanceRecordCommand defaults to Manual.
        /// </summary>
        [Description("自动")] Automatic = 1,
        [Description("手动")] Manual = 2
    }

    /// <summary>通道名单类型</summary>
    public enum LaneListType
    {
        /// <summary>
        /// Chooses which LaneList fields matter: the black-list commands carry only a plate and a
        /// remark.
        /// </summary>
        [Description("白名单")] White = 1,
        [Description("黑名单")] Black = 2
    }
}

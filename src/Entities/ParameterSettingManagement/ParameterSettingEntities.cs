/*
 * Site parameters: companies, the daily windows when entry is forbidden, the single row of system
 * parameters, and the weighing settings for each weighbridge type.
 */
using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement
{
    /// <summary>单位</summary>
    public class Company
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>禁止进厂时间段</summary>
    public class AdmittanceSetting
    {
        public int Id { get; set; }
        /// <summary>
        /// Times of day held as TimeSpan with no date; nothing here requires StartTime to come
        /// before EndTime.
        /// </summary>
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>系统参数: one row</summary>
    public class SystemParameters
    {
        public int Id { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// Plain integers whose units come only from the names: days, minutes, a count and hours.
        /// </summary>
        public int TareValidDays { get; set; }
        public int WeighingIntervalMinutes { get; set; }
        public int QueueCallCount { get; set; }
        public int EntryValidHours { get; set; }
    }

    /// <summary>地磅设置 of one weighbridge type; WeighbridgeIds: comma-separated Weighbridge ids</summary>
    public class WeighingSetting
    {
        public int Id { get; set; }
        public WeighbridgeType Type { get; set; }
        /// <summary>
        /// Comma-separated ids, for example "1,3" for weighbridges 1 and 3. They are kept as one
        /// string, so they must be split before use.
        /// </summary>
        public string WeighbridgeIds { get; set; }
        public bool IsCheckRadiation { get; set; }
        public bool IsNeedSignature { get; set; }
        public bool IsPrint { get; set; }
        public decimal? MaxWeight { get; set; }
    }
}

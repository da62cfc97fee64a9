/*
 * Builds the data for the report pages: preset time ranges for quick reports, overweight and
 * ship-paper statistics, an Excel export of the ship-paper rows, and the weighbridge drop-down.
 * Each statistics method hands InRange three things: a select that ends in "where", the column to
 * test against the DTO's start and end, and the ordering or grouping tail. InRange appends the
 * range and weighbridge conditions and runs the query. GetShipPaperExcel reuses
 * ShipPaperStatistics, so the exported rows are the rows shown on screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class ReportStatisticsQueryService : QueryServiceBase, IReportStatisticsQueryService
    {
        public List<QuickReportOptionViewModel> QuickReport()
        {
            // Midnight of the current local date; every other range start is derived from it.
            var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // Steps back to Monday. DayOfWeek counts Sunday as 0, so (d+6)%7 gives Monday 0
            // through Sunday 6. A Wednesday (3) gives 9%7=2 days back, and a Sunday gives 6 days
            // back.
            var week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // First of the month: on the 17th this adds 1-17 = -16 days.
            var month = today.AddDays(1 - today.Day);
            // January 1st: starting from May 1st, it adds 1-5 = -4 months.
            var year = month.AddMonths(1 - today.Month);
            // Each end is the next period's start less one second. For example, today runs from
            // 00:00:00 to 23:59:59, which suits the inclusive <= tests in InRange.
            return new[] { ("今日", today, today.AddDays(1)), ("本周", week, week.AddDays(7)), ("本月", month, month.AddMonths(1)), ("本年", year, year.AddYears(1)) }
                .Select(x => new QuickReportOptionViewModel { Name = x.Item1, StartTime = x.Item2, EndTime = x.Item3.AddSeconds(-1) }).ToList();
        }

        /// <summary>
        /// The rows of a report whose time column lies in the DTO's range, on its weighbridge if given.
        /// </summary>
        private static List<T> InRange<T>(string select, string timeColumn, string tail, QuickReportQueryDto dto) => Query<T>(select + $@" (@StartTime is null or {timeColumn}>=@StartTime)
            and (@EndTime is null or {timeColumn}<=@EndTime) and (@WeighbridgeId is null or s.WeighbridgeId=@WeighbridgeId) " + tail, dto ?? new QuickReportQueryDto());

        /// <summary>
        /// Completed shipping lists whose net weight is off the ERP's net weight by more than 0.3%.
        /// </summary>
        public List<OverweightStatisticsViewModel> OverweightStatistics(QuickReportQueryDto dto) => InRange<OverweightStatisticsViewModel>(
            @"select s.Id ShippingListId, s.PlateNo, c.Name CompanyName, w.Name WeighbridgeName, s.ProductName, s.NetWeight, s.ErpNetWeight,
            abs(s.NetWeight-s.ErpNetWeight) DiffWeight, round(abs(s.NetWeight-s.ErpNetWeight)/s.NetWeight, 4) DiffRate, s.SecondWeighingTime WeighingTime
            from ShippingList s left join Company c on c.Id=s.CompanyId left join Weighbridge w on w.Id=s.WeighbridgeId
            where s.Status=3 and s.NetWeight>0 and s.ErpNetWeight>0 and abs(s.NetWeight-s.ErpNetWeight)/s.NetWeight>0.003 and",
            "s.SecondWeighingTime", "order by s.SecondWeighingTime desc, s.Id desc", dto);

        /// <summary>
        /// Each ship paper linked in the range, with its shipping lists.
        /// </summary>
        public List<ShipPaperStatisticsViewModel> ShipPaperStatistics(QuickReportQueryDto dto) => InRange<ShipPaperStatisticsViewModel>(
            @"select p.ShipPaperNo, group_concat(distinct s.PlateNo) PlateNos, count(distinct s.Id) ShippingListCount, sum(s.NetWeight) TotalNetWeight,
            max(p.LinkTime) LastLinkTime from (select ShippingListId, ShipPaperNo, max(LinkTime) LinkTime from ShippingListShipPaper group by ShippingListId, ShipPaperNo) p
            join ShippingList s on s.Id=p.ShippingListId where", "p.LinkTime", "group by p.ShipPaperNo order by LastLinkTime desc, p.ShipPaperNo", dto);

        /// <summary>
        /// The headers follow the field order of each row array. The rows carry the same range and
        /// weighbridge filters as the screen.
        /// </summary>
        public MemoryStream GetShipPaperExcel(QuickReportQueryDto dto) => ExcelHelper.Write(new[] { "发运单号", "车牌号", "派车单数", "净重合计", "最后关联时间" },
            ShipPaperStatistics(dto).Select(x => new object[] { x.ShipPaperNo, x.PlateNos, x.ShippingListCount, x.TotalNetWeight, x.LastLinkTime }));
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement
{
    /// <summary>
    /// The weighbridge drop-down of the report pages, from the weighbridges' query.
    /// </summary>
    public static class WeighbridgeListExtensions
    {
        /// <summary>
        /// The optional all entry has an empty Id and comes first. The weighbridges follow in the
        /// order QueryAllWeighbridge returns them.
        /// </summary>
        public static List<DropDownViewModel> GetAllWeighbridgeList(this IWeighbridgeManagementQueryService service, bool addAllOption) =>
            (addAllOption ? new[] { new DropDownViewModel { Id = "", Name = "全部" } } : new DropDownViewModel[0])
            .Concat(service.QueryAllWeighbridge().Select(x => new DropDownViewModel { Id = x.Id.ToString(), Name = x.Name })).ToList();
    }
}

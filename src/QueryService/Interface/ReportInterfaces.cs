/*
 * Contract for report statistics: quick report options, overweight and ship paper statistics, and
 * an Excel form of the ship paper statistics, all filtered by the same QuickReportQueryDto.
 */
using System.Collections.Generic;
using System.IO;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface IReportStatisticsQueryService
    {
        List<QuickReportOptionViewModel> QuickReport();
        List<OverweightStatisticsViewModel> OverweightStatistics(QuickReportQueryDto dto);
        List<ShipPaperStatisticsViewModel> ShipPaperStatistics(QuickReportQueryDto dto);
        /// <summary>
        /// Takes the same DTO as ShipPaperStatistics and returns a workbook stream instead of a
        /// list.
        /// </summary>
        MemoryStream GetShipPaperExcel(QuickReportQueryDto dto);
    }
}

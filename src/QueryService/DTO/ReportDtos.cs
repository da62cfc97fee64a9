/*
 * Holds the report filters: an optional time range and weighbridge.
 */
using System;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    public class QuickReportQueryDto
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int? WeighbridgeId { get; set; }
    }
}

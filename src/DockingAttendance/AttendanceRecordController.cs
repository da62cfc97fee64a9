/*
 * Exposes attendance records over HTTP under api/attendanceRecord. Inserts go to the attendance
 * logic, while page reads, single-record reads and the export go to the query service. A manual
 * sync goes to the ERP logic. Every action except the export runs its call inside the inherited
 * Execute helper, and the reads return whatever that helper returns. The export builds its
 * response by hand.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using NordeFen.UnattendedWeighing.QueryService.DTO.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.DockingAttendance;
using NordeFen.UnattendedWeighing.Logic.Interface;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.DockingAttendance
{
    [RoutePrefix("api/attendanceRecord")]
    public class AttendanceRecordController : BaseApiController
    {
        private readonly IAttendanceRecordLogic _attendanceRecordLogic;
        private readonly IAttendanceRecordQueryService _attendanceRecordQueryService;
        private readonly IErpLogic _erpLogic;

        /// <summary>
        /// All three collaborators come in through the constructor, so the controller relies on the
        /// container to supply them.
        /// </summary>
        public AttendanceRecordController(
            IAttendanceRecordLogic attendanceRecordLogic,
            IAttendanceRecordQueryService attendanceRecordQueryService,
            IErpLogic erpLogic)
        {
            _attendanceRecordLogic = attendanceRecordLogic;
            _attendanceRecordQueryService = attendanceRecordQueryService;
            _erpLogic = erpLogic;
        }

        [HttpPost]
        [Route("insertAttendanceRecord")]
        public void InsertAttendanceRecord([FromBody] AddAttendanceRecordCommand command)
        {
            // Returns no body. The command is bound from the JSON request body.
            Execute(()=> _attendanceRecordLogic.InsertAttendanceRecord(command));
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns></returns>
        [HttpPost]
        [Route("getAttendanceRecordByPage")]
        public AttendanceRecordPaginationViewModel GetAttendanceRecordByPage([FromBody] AttendanceRecordByPageDto queryParams)
        {
            return Execute(() => _attendanceRecordQueryService.GetAttendanceRecordByPage(queryParams));
        }

        [HttpGet]
        [Route("getAttendanceRecordById/{aggregateRootId}")]
        public AttendanceRecordViewModel GetAttendanceRecordById(string aggregateRootId)
        {
            // The id is a string taken from the last URL segment, so getAttendanceRecordById/abc
            // passes "abc".
            return Execute(() => _attendanceRecordQueryService.GetAttendanceRecordById(aggregateRootId));
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns></returns>
        [HttpPost]
        [Route("exportAttendanceRecord")]
        public HttpResponseMessage ExportAttendanceRecord([FromBody] AttendanceRecordByPageDto queryParams)
        {
            // Called directly rather than through Execute, so this is the only action here that
            // the helper does not wrap.
            var exportResult = _attendanceRecordQueryService.Export(queryParams);
            var result = Request.CreateResponse(System.Net.HttpStatusCode.OK);
            result.Content = new ByteArrayContent(exportResult.ToArray());
            // Marks the bytes as a download. No file name is given in the header.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return result;
        }

        [HttpPost]
        [Route("manualSyncAttendanceRecord")]
        public void ManualSyncAttendanceRecord()
        {
            // Takes no input. A POST here only triggers the attendance sync in the ERP logic.
            Execute(() => _erpLogic.SyncAttendance());
        }
    }
}

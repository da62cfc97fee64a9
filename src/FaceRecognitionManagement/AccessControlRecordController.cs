/*
 * Serves access control records over HTTP: a paged list, the picture for one record, and a
 * spreadsheet download of the records that match a filter. Paging and picture lookups hand their
 * input to the query service through the base controller's Execute. Export calls the same query
 * service directly and builds the HTTP response itself, because it has to set binary content and
 * download headers. The controller keeps no state between requests beyond the two services
 * injected in its constructor.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.FaceRecognitionManagement
{
    /// <summary>
    ///     门禁记录
    /// </summary>
    [RoutePrefix("api/accessControllerRecord")]
    public class AccessControlRecordController : BaseApiController
    {
        private readonly IAccessControlRecordLogic _accessControlRecordLogic;
        private readonly IAccessControlRecordQueryService _accessControlRecordQueryService;

        public AccessControlRecordController(IAccessControlRecordLogic accessControlRecordLogic,
            IAccessControlRecordQueryService accessControlRecordQueryService)
        {
            _accessControlRecordLogic = accessControlRecordLogic;
            _accessControlRecordQueryService = accessControlRecordQueryService;
        }

        /// <summary>
        ///     分页查询列表内容
        /// </summary>
        /// <param name="paramsDto"></param>
        [Route("getRecordByPage")]
        [HttpPost]
        public AccessControlRecordPaginationViewModel GetRecordByPage([FromBody] AccessControlRecordPageDto paramsDto)
        {
            // Export takes the same AccessControlRecordPageDto type, so the filters a client uses
            // to page the list can be posted unchanged to export the matching rows.
            return Execute(() => _accessControlRecordQueryService.GetRecordByPage(paramsDto));
        }

        /// <summary>
        ///     获取照片
        /// </summary>
        /// <param name="recordId"></param>
        [Route("getRecordPicture/{recordId}")]
        [HttpGet]
        public PictureViewModel GetRecordPicture(int recordId)
        {
            // recordId comes from the URL segment of a GET request. The picture is returned as a
            // PictureViewModel built by the query service, not as raw image bytes.
            return Execute(() => _accessControlRecordQueryService.GetRecordPicture(recordId));
        }


        /// <summary>
        ///     导出
        /// </summary>
        /// <param name="command"></param>
        [HttpPost]
        [Route("export")]
        public HttpResponseMessage ExportPlanning([FromBody] AccessControlRecordPageDto command)
        {
            // This call runs outside Execute, so whatever that wrapper adds to the other actions
            // does not apply to the export.
            var data = _accessControlRecordQueryService.Export(command);
            var resMsg = Request.CreateResponse(HttpStatusCode.OK);
            // ToArray turns the exported data into the byte array that becomes the response body.
            resMsg.Content = new ByteArrayContent(data.ToArray());
            // Setting "attachment" with no file name makes browsers download the body rather than
            // display it, and the saved name is left to the client.
            resMsg.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            // This is the MIME type for .xlsx workbooks, so the bytes from Export must be an
            // Office Open XML spreadsheet for clients to open the file correctly.
            resMsg.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return resMsg;
        }
    }
}

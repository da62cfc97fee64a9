/*
 * Handles lane passage records: an anonymous endpoint that stores a record with the first uploaded
 * image, paged queries, picture retrieval and a spreadsheet export. The add action fills the
 * command from fixed values and the current time, then reads the uploaded file straight from
 * HttpContext. Only after that does it pass the command to the logic service through Execute.
 * Queries go to the query service through Execute, while export builds its own file download
 * response.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.LicensePlateRecognitionManagement
{
    /// <summary>
    ///     通道记录
    /// </summary>
    [RoutePrefix("api/laneRecord")]
    public class LaneRecordController : BaseApiController
    {
        private readonly ILaneRecordLogic _laneRecordLogic;
        private readonly ILaneRecordQueryService _laneRecordQueryService;

        public LaneRecordController(ILaneRecordLogic laneRecordLogic, ILaneRecordQueryService laneRecordQueryService)
        {
            _laneRecordLogic = laneRecordLogic;
            _laneRecordQueryService = laneRecordQueryService;
        }

        /// <summary>
        ///     新增
        /// </summary>
        [Route("addLaneRecord")]
        [HttpPost]
        [AllowAnonymous]
        public void Add()
        {
            // The device id and plate number are fixed literals; only the record time and the
            // picture come from the current request.
            var command = new AddLaneRecordCommand
            {
                CarNoRecognitionDeviceId = "88BE42B0-93EA-45B9-ADC7-22F63BEC844E",
                RecordDate = DateTime.Now,
                PlateNo = "鄂A2M5S8"
            };
            // The upload is read from HttpContext.Current rather than through Web API binding, and
            // only the first file is used; any further files in the request are ignored.
            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;
            // When no file is posted, no record is saved and the action still returns normally,
            // with no error sent to the caller.
            if (stream != null)
            {
                // The buffer is sized to the whole stream; a 50,000-byte upload gives a
                // 50,000-byte array.
                var buffer = new byte[stream.Length]; //创建一个Byte[]实例，长度和图片文件一致
                stream.Read(buffer, 0, buffer.Length); //将图片写入到Buffer中
                // Rewinding the stream means any later reader of the same upload starts from its
                // first byte.
                stream.Seek(0, SeekOrigin.Begin);
                command.CameraPictureData = buffer;
                // Both picture fields get the same array instance, so the camera picture and the
                // plate picture hold identical bytes.
                command.PlateNoPictureData = buffer;
                // Execute runs only inside this branch, so the logic service is reached only when
                // a file was read.
                Execute(() => _laneRecordLogic.Add(command));
            }
        }


        /// <summary>
        ///     分页查询列表内容
        /// </summary>
        /// <param name="paramsDto"></param>
        [Route("getLaneRecordByPage")]
        [HttpPost]
        public LaneRecordPaginationViewModel GetLaneRecordByPage([FromBody] LaneRecordPageDto paramsDto)
        {
            return Execute(() => _laneRecordQueryService.GetLaneRecordByPage(paramsDto));
        }

        /// <summary>
        ///     获取照片
        /// </summary>
        /// <param name="recordId"></param>
        [Route("getLaneRecordPicture/{recordId}")]
        [HttpGet]
        public LaneRecordPictureViewModel GetLaneRecordPicture(int recordId)
        {
            return Execute(() => _laneRecordQueryService.GetLaneRecordPicture(recordId));
        }


        /// <summary>
        ///     导出
        /// </summary>
        /// <param name="command"></param>
        [HttpPost]
        [Route("export")]
        public HttpResponseMessage ExportPlanning([FromBody] LaneRecordPageDto command)
        {
            // This follows the same export steps as the access control record export: the call
            // runs outside Execute, and the body is returned as a downloadable .xlsx attachment
            // with no file name.
            var data = _laneRecordQueryService.Export(command);
            var resMsg = Request.CreateResponse(HttpStatusCode.OK);
            resMsg.Content = new ByteArrayContent(data.ToArray());
            resMsg.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            resMsg.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return resMsg;
        }
    }
}

/*
 * Serves quick reports under the api/reportStatistics prefix: report options, overweight
 * statistics, shipping-paper statistics, an Excel export of the shipping-paper figures, and a
 * weighbridge dropdown. Statistics and the export come from the report statistics query service,
 * and the weighbridge list comes from the weighbridge management query service. The shipping-paper
 * statistics and the export both take a QuickReportQueryDto, so a client can resend the filters it
 * used on screen to download the workbook.
 */
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    [RoutePrefix("api/reportStatistics")]
    public class ReportStatisticsController : BaseApiController
    {
        private readonly IReportStatisticsQueryService _reportStatisticsQueryService;
        private readonly IWeighbridgeManagementQueryService _weighbridgeManagementQueryService;

        public ReportStatisticsController(IReportStatisticsQueryService reportStatisticsQueryService,
            IWeighbridgeManagementQueryService weighbridgeManagementQueryService)
        {
            _reportStatisticsQueryService = reportStatisticsQueryService;
            _weighbridgeManagementQueryService = weighbridgeManagementQueryService;
        }

        /// <summary>
        /// 快速报表进入页面查询
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("quickReport")]
        public List<QuickReportOptionViewModel> QuickReport()
        {
            // This endpoint uses POST although it takes no input, and it is reached at
            // api/reportStatistics/quickReport.
            return Execute(() => _reportStatisticsQueryService.QuickReport());
        }

        [HttpPost]
        [Route("overweightStatistics")]
        public List<OverweightStatisticsViewModel> OverweightStatistics(QuickReportQueryDto queryParams)
        {
            return Execute(() => _reportStatisticsQueryService.OverweightStatistics(queryParams));
        }

        [HttpPost]
        [Route("shipPaperStatistics")]
        public List<ShipPaperStatisticsViewModel> ShipPaperStatistics(QuickReportQueryDto queryParams)
        {
            return Execute(() => _reportStatisticsQueryService.ShipPaperStatistics(queryParams));
        }


        [HttpPost]
        [Route("exportShipPaper")]
        public HttpResponseMessage GetExcel([FromBody]QuickReportQueryDto queryParams)
        {
            // The export is called directly rather than through Execute. ToArray copies the whole
            // buffer regardless of the stream position.
            MemoryStream ms = _reportStatisticsQueryService.GetShipPaperExcel(queryParams);
            var result = Request.CreateResponse(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(ms.ToArray());
            // The nameless attachment disposition triggers a download, and the OpenXML spreadsheet
            // type marks the bytes as an .xlsx file.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            result.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return result;
        }


        /// <summary>
        /// 获取所有地磅
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("getAllWeighbridgeList/{addAllOption}")]
        [HttpGet]
        public List<DropDownViewModel> GetAllWeighbridgeList(bool addAllOption)
        {
            // The addAllOption flag binds from the route, as in getAllWeighbridgeList/true, and
            // the service decides what that flag changes in the list.
            return Execute(() => _weighbridgeManagementQueryService.GetAllWeighbridgeList(addAllOption));
        }
    }
}

/*
 * Serves the factory entry application screens by forwarding each HTTP call to an injected query
 * service or to the entry application logic. The read endpoints return view models for paging,
 * detail, and the company, driver, plate, gate and entry-period dropdowns. Delete, re-issue and
 * edit go to the logic object. Most calls run through the inherited Execute helper, while the
 * gate, period and export endpoints call their service directly. Export turns the service's
 * in-memory stream into a downloadable spreadsheet response.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWeb;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// 进厂申请相关的查询Controller
    /// </summary>
    public class EntryApplicationController : BaseApiController
    {
        private readonly IEntryApplicationQueryService _entryApplicationQueryService;
        private readonly IDriverQueryService _driverQueryService;
        private readonly IPlateQueryService _plateQueryService;
        private readonly IApplyInFactoryQueryService _applyInFactoryQueryService;
        private readonly ICompanyQueryService _companyQueryService;
        private readonly IEntryApplicationLogic _entryApplicationLogic;

        /// <summary>
        /// All six services are injected and kept in readonly fields, and the controller holds no
        /// other state.
        /// </summary>
        public EntryApplicationController(IEntryApplicationQueryService entryApplicationQueryService,
            IDriverQueryService driverQueryService, IPlateQueryService plateQueryService,
            IApplyInFactoryQueryService applyInFactoryQueryService, ICompanyQueryService companyQueryService,
            IEntryApplicationLogic entryApplicationLogic)
        {
            _entryApplicationQueryService = entryApplicationQueryService;
            _driverQueryService = driverQueryService;
            _plateQueryService = plateQueryService;
            _applyInFactoryQueryService = applyInFactoryQueryService;
            _companyQueryService = companyQueryService;
            _entryApplicationLogic = entryApplicationLogic;
        }

        /// <summary>
        /// 获取所有的物流公司
        /// </summary>
        /// <returns></returns>
        [Route("api/entryApplication/companys")]
        [HttpGet]
        public List<DropDownForMultipleChoiceViewModel> GetCompanysForWeChat()
        {
            return Execute(() => _companyQueryService.GetCompanysForWeChat());
        }

        [Route("api/entryApplication/pagination")]
        [HttpPost]
        public EntryApplicationPaginationViewModel GetEntryApplicationByPage(
            [FromBody]EntryApplicationByPageDto command)
        {
            // The company name filter comes from the same DTO and is passed as a separate
            // argument, so the request must carry a body for CompanyName to be read.
            return Execute(() => _entryApplicationQueryService.GetEntryApplicationByPage(command, command.CompanyName));
        }

        /// <summary>
        /// The {id} segment binds to the int parameter, so api/entryApplication/getById/42 asks the
        /// query service for the merged data of record 42.
        /// </summary>
        [Route("api/entryApplication/getById/{id}")]
        [HttpGet]
        public EntryApplicationMergeDataViewModel GetEntryApplicationById(int id)
        {
            return Execute(() => _entryApplicationQueryService.GetEntryApplicationMergeDataById(id));
        }

        /// <summary>
        /// 获取司机信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/entryApplication/drivers")]
        public List<DriverPageViewModel> GetDrivers()
        {
            return Execute(() => _driverQueryService.GetAllDrivers());
        }

        /// <summary>
        /// 获取车牌
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/entryApplication/plates")]
        public List<PlatePageViewModel> GetPlates()
        {
            return Execute(() => _plateQueryService.GetAllPlates());
        }

        /// <summary>
        /// 进厂门查询
        /// </summary>
        /// <returns></returns>
        [Route("api/entryApplication/gates")]
        [HttpGet]
        public List<EntryGateViewModel> GetGates()
        {
            // This call bypasses Execute, so whatever Execute adds for the other endpoints does
            // not apply here.
            return _applyInFactoryQueryService.GetGates();
        }

        /// <summary>
        /// The date is a simple type, so Web API binds it from the query string, as in
        /// entryPeriods?date=..., and passes it on as an unparsed string.
        /// </summary>
        [Route("api/entryApplication/entryPeriods")]
        [HttpGet]
        public List<EntryPeriodViewModel> GetEntryPeriods(string date)
        {
            return _applyInFactoryQueryService.GetEntryPeriods(date);
        }

        [Route("api/entryApplication/days")]
        [HttpGet]
        public int? GetDays()
        {
            // The return type is a nullable int, so the response body can be null when the service
            // yields no value.
            return Execute(() => _applyInFactoryQueryService.GetDays());
        }


        [Route("api/entryApplication/export")]
        [HttpPost]
        public HttpResponseMessage ExportPlanning([FromBody]EntryApplicationByPageDto command)
        {
            // The query service builds the whole workbook in memory. ToArray copies the full
            // buffer whatever the stream's position, so the service does not need to rewind it.
            MemoryStream ms = _entryApplicationQueryService.Export(command);
            var result = Request.CreateResponse(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(ms.ToArray());
            // The attachment disposition has no file name, so browsers download the body instead
            // of showing it and choose a name themselves.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            // The OpenXML spreadsheet media type marks the bytes as an .xlsx workbook.
            result.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return result;
        }

        /// <summary>
        /// The aggregateId parameter has no [FromBody], so as a simple type it is read from the
        /// query string even though the verb is POST.
        /// </summary>
        [Route("api/entryApplication/deleteEntryApplication")]
        [HttpPost]
        public void DeleteEntryApplication(string aggregateId)
        {
            Execute(() => _entryApplicationLogic.DeleteEntryApplication(aggregateId));
        }

        /// <summary>
        /// The aggregateId is bound from the query string as in delete and is handed to the logic
        /// unchanged.
        /// </summary>
        [Route("api/entryApplication/reIssueDriverInformation")]
        [HttpPost]
        public void ReIssueDriverInformation(string aggregateId)
        {
            Execute(() => _entryApplicationLogic.ReIssueDriverInformation(aggregateId));
        }

        /// <summary>
        /// The {companyId} segment binds to the int, so getDriversByCompanyId/7 lists the drivers
        /// of company 7. The plate endpoint below works the same way.
        /// </summary>
        [HttpGet]
        [Route("api/entryApplication/getDriversByCompanyId/{companyId}")]
        public List<DriverPageViewModel> GetDriversByCompanyId(int companyId)
        {
            return Execute(() => _driverQueryService.GetDriversByCompanyId(companyId));
        }

        [HttpGet]
        [Route("api/entryApplication/getPlatesByCompanyId/{companyId}")]
        public List<PlatePageViewModel> GetPlatesByCompanyId(int companyId)
        {
            return Execute(() => _plateQueryService.GetPlatesByCompanyId(companyId));
        }

        /// <summary>
        /// The edit command is read explicitly from the body and passed whole to EditWeiXin.
        /// </summary>
        [HttpPost]
        [Route("api/entryApplication/editApplication")]
        public void EditEntryApplication([FromBody]EditEntryApplicationWeiXinCommand command)
        {
            Execute(() => _entryApplicationLogic.EditWeiXin(command));
        }
    }
}

/*
 * Maintains the vehicle lane whitelist over HTTP: add, edit, delete, paging, lookup by id and
 * import from an uploaded file. It also offers two helper lookups, one for company accounts and
 * one for WeChat users. Writes go to the whitelist logic service and reads to the whitelist query
 * service, while the WeChat user search uses its own query service. With no RoutePrefix, each
 * action carries its full route, which lets the company list live under api/dropDown rather than
 * api/laneWhiteList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.LicensePlateRecognitionManagement
{
    /// <summary>
    ///     车牌通道白名单
    /// </summary>
    public class LaneWhiteListController : BaseApiController
    {
        private readonly ILaneWhiteListLogic _laneWhiteListLogic;
        private readonly ILaneWhiteListQueryService _laneWhiteListQueryService;
        private readonly IWeChatUserQueryService _weChatUserQueryService;

        /// <summary>
        /// The first two parameters share their names with the fields, so "this." is required.
        /// Without it, each assignment would set the parameter to itself and those readonly fields
        /// would stay null.
        /// </summary>
        public LaneWhiteListController(ILaneWhiteListLogic _laneWhiteListLogic,
            ILaneWhiteListQueryService _laneWhiteListQueryService,
            IWeChatUserQueryService weChatUserQueryService)
        {
            this._laneWhiteListLogic = _laneWhiteListLogic;
            this._laneWhiteListQueryService = _laneWhiteListQueryService;
            _weChatUserQueryService = weChatUserQueryService;
        }

        /// <summary>
        ///     新增白名单
        /// </summary>
        /// <param name="addLaneCommand"></param>
        [Route("api/laneWhiteList/addLaneWhiteList")]
        [HttpPost]
        public void AddLaneWhiteList([FromBody] AddWhiteListCommand addLaneCommand)
        {
            // Adding takes an AddWhiteListCommand and editing takes an EditWhiteListCommand, so
            // the two request bodies have different shapes.
            Execute(() => _laneWhiteListLogic.AddLane(addLaneCommand));
        }

        /// <summary>
        ///     编辑白名单
        /// </summary>
        /// <param name="editLaneCommand"></param>
        [Route("api/laneWhiteList/updateLaneWhiteList")]
        [HttpPost]
        public void EditLaneWhiteList([FromBody] EditWhiteListCommand editLaneCommand)
        {
            Execute(() => _laneWhiteListLogic.UpdateLane(editLaneCommand));
        }

        /// <summary>
        ///     删除白名单
        /// </summary>
        /// <param name="id"></param>
        [Route("api/laneWhiteList/deleteLaneWhiteList/{id}")]
        [HttpPost]
        public void DeleteLaneWhiteList(int id)
        {
            Execute(() => _laneWhiteListLogic.DeleteLane(id));
        }

        /// <summary>
        ///     查询白名单
        /// </summary>
        /// <param name="command"></param>
        [Route("api/laneWhiteList/getLaneWhiteListByPage")]
        [HttpPost]
        public LaneListPaginationViewModel GetLaneWhiteListByPage(LaneListByPageDto command)
        {
            // There is no [FromBody] here, but Web API binds the complex LaneListByPageDto from
            // the body by default, as it does for the blacklist paging.
            return Execute(() => _laneWhiteListQueryService.GetWhiteListByPage(command));
        }

        /// <summary>
        ///     查询所有公司账户
        /// </summary>
        /// <returns></returns>
        [Route("api/dropDown/companys")]
        [HttpPost]
        public List<CompanyListModel> GetCompany()
        {
            // This route sits outside the laneWhiteList path and is declared POST even though it
            // only reads.
            return Execute(() => _laneWhiteListQueryService.GetCompany());
        }

        /// <summary>
        ///     根据ID查询白名单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("api/laneWhiteList/getLaneWhiteListById/{id}")]
        [HttpPost]
        public LaneListViewModel GetById(int id)
        {
            return Execute(() => _laneWhiteListQueryService.GetById(id));
        }

        /// <summary>
        ///     根据微信用户关键字搜索微信用户
        /// </summary>
        /// <param name="searchInput">关键字</param>
        /// <returns></returns>
        [Route("api/laneWhiteList/fuzzySearchWeChatUser")]
        [HttpGet]
        public IList<WeChatUserDropDownViewModel> QueryWeChatUser(string searchInput)
        {
            // searchInput is read from the query string (?searchInput=...) and passed to the
            // WeChat user query service as it is.
            return Execute(() => _weChatUserQueryService.QueryWeChatUser(searchInput));
        }

        /// <summary>
        ///     导入
        /// </summary>
        [HttpPost]
        [Route("api/laneWhiteList/import")]
        public void Import()
        {
            Execute(() =>
            {
                // The action binds no parameters; the multipart form is read directly from the
                // current HttpContext.
                var request = HttpContext.Current.Request;
                // GetFileName keeps only the last path segment, so "C:\\data\\list.xlsx" becomes
                // "list.xlsx". If the FileName field is missing, Get returns null and so does
                // GetFileName.
                var fileName = Path.GetFileName(request.Form.Get("FileName"));
                // The initial capacity is the length of the whole request body, which includes
                // every file part, so copying the files in should not have to grow the buffer.
                var fileStream = new MemoryStream(request.ContentLength);
                // Every part posted under the form key "File" is appended in order to one stream,
                // so files of 3 KB and 5 KB become a single 8 KB stream. If there is no such part,
                // an empty stream still reaches Import.
                foreach (var file in request.Files.GetMultiple("File"))
                {
                    file.InputStream.CopyTo(fileStream);
                }

                // Copying leaves the position at the end of the stream; resetting it to 0 lets
                // Import read from the first byte instead of seeing no data.
                fileStream.Position = 0;
                _laneWhiteListLogic.Import(fileStream, fileName);
            });
        }
    }
}

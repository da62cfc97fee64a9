/*
 * Manages the lane blacklist over HTTP: paged listing, add, update, delete and lookup by id. Reads
 * go to the query service and writes go to the logic service, and every call is wrapped in the
 * base controller's Execute. The controller holds no state beyond those two injected services. The
 * paged list returns the LaneListPaginationViewModel type that the whitelist controller also uses
 * for paging.
 */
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
    ///     通道黑名单
    /// </summary>
    [RoutePrefix("api/laneBlackList")]
    public class LaneBlackListController : BaseApiController
    {
        private readonly ILaneBlackListLogic _laneBlackListLogic;
        private readonly ILaneBlackListQueryService _laneBlackListQueryService;

        public LaneBlackListController(ILaneBlackListLogic laneBlackListLogic,
            ILaneBlackListQueryService laneBlackListQueryService)
        {
            _laneBlackListLogic = laneBlackListLogic;
            _laneBlackListQueryService = laneBlackListQueryService;
        }

        /// <summary>
        ///     分页查询列表内容
        /// </summary>
        /// <param name="paramsDto"></param>
        [Route("queryLaneBlackListByPage")]
        [HttpPost]
        public LaneListPaginationViewModel QueryByPage([FromBody] LaneListByPageDto paramsDto)
        {
            // Clients call the route name queryLaneBlackListByPage, not the method name; the
            // filter and page settings arrive in the JSON body.
            return Execute(() => _laneBlackListQueryService.QueryLaneBlackListByPage(paramsDto));
        }


        /// <summary>
        ///     新增
        /// </summary>
        /// <param name="command"></param>
        [Route("addLaneBlackList")]
        [HttpPost]
        public void Add([FromBody] AddLaneBlackListCommand command)
        {
            // Add takes an AddLaneBlackListCommand while Update takes an EditBlackListCommand, so
            // the two request bodies have different shapes.
            Execute(() => _laneBlackListLogic.Add(command));
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="command"></param>
        [Route("updateLaneBlackList")]
        [HttpPost]
        public void Update([FromBody] EditBlackListCommand command)
        {
            Execute(() => _laneBlackListLogic.Update(command));
        }

        /// <summary>
        ///     删除
        /// </summary>
        /// <param name="id"></param>
        [Route("deleteLaneBlackList/{id}")]
        [HttpPost]
        public void Delete(int id)
        {
            // Delete is exposed as POST with the id in the URL, not as HTTP DELETE, so clients
            // post to deleteLaneBlackList/{id} with no body.
            Execute(() => _laneBlackListLogic.Delete(id));
        }

        /// <summary>
        ///     根据id获取
        /// </summary>
        /// <param name="id"></param>
        [Route("getLaneBlackListById/{id}")]
        [HttpGet]
        public LaneBlackListViewModel GetById(int id)
        {
            // This is the only blacklist read that uses GET; the id comes from the path segment.
            return Execute(() => _laneBlackListQueryService.GetById(id));
        }
    }
}

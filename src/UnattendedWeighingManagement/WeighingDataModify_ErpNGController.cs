/*
 * Offers the same shipping list paging, detail, weighing-data correction, weighbridge lookup and
 * invalidation actions as WeighingDataModifyController, using the same three service interfaces.
 * It differs in two ways: it sits under its own route prefix and has no ERP proxy. Every action
 * passes one service call to the inherited Execute helper, so bound request data goes straight to
 * the service and the result comes straight back.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// The prefix ends in ErpN, not ErpNG, so clients must call api/WeighingDataModify_ErpN/...
    /// rather than a path built from the class name.
    /// </summary>
    [RoutePrefix("api/WeighingDataModify_ErpN")]
    public class WeighingDataModify_ErpNGController : BaseApiController
    {
        private readonly IShippingListQueryService _shippingListQueryService;
        private readonly IWeighingDataModifyLogic _weighingDataModifyLogic;
        private readonly ISquadCenterQueryService _squadCenterQueryService;

        /// <summary>
        /// Takes no ERP proxy, so this controller has no product lookup by contract number.
        /// </summary>
        public WeighingDataModify_ErpNGController(IShippingListQueryService shippingListQueryService,
            IWeighingDataModifyLogic weighingDataModifyLogic,
            ISquadCenterQueryService squadCenterQueryService)
        {
            _shippingListQueryService = shippingListQueryService;
            _weighingDataModifyLogic = weighingDataModifyLogic;
            _squadCenterQueryService = squadCenterQueryService;
        }

        /// <summary>
        /// 分页查询发运单
        /// </summary>
        /// <param name="command">分页查询参数</param>
        /// <returns></returns>
        [Route("getShippingListByPage"), HttpPost]
        public PagedCollection<ShippingListPageViewModel> GetShippingListByPage(
            [FromBody] ShippingListByPageDto command)
        {
            // The page comes back exactly as the query service builds it, with no distinguishing
            // code names filled in.
            return Execute(() => _shippingListQueryService.QueryShippingListByPage(command));
        }
        /// <summary>
        /// 根据ID查询发运单信息
        /// </summary>
        /// <param name="id">发运单ID</param>
        [Route("queryShippingListById/{id}"), HttpGet]
        public ShippingListViewModel QueryShippingListById(int id)
        {
            // Reads the shipping list without its pictures, the same variant the other modify
            // controller uses.
            return Execute(() => _shippingListQueryService.QueryByIdWithoutPicture(id));
        }

        /// <summary>
        /// 修改称量数据
        /// </summary>
        /// <param name="command"></param>
        [Route("modifyWeighingData"), HttpPost]
        public void ModifyWeighingData([FromBody] ModifyWeighingDataCommand command)
        {
            // Calls the same logic interface method as WeighingDataModifyController's correction
            // action, with the command taken from the POST body.
            Execute(() => _weighingDataModifyLogic.ModifyWeighingData(command));
        }

        /// <summary>
        /// 查询变更班组中心
        /// </summary>
        /// <param name="paramDto"></param>
        /// <returns></returns>
        [Route("queryWeighbridgeForChange"), HttpPost]
        public IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange([FromBody] WeighbridgeForChangeDto paramDto)
        {
            return Execute(() => _squadCenterQueryService.QueryWeighbridgeForChange(paramDto));
        }

        /// <summary>
        /// 作废称量数据
        /// </summary>
        /// <param name="shippingListId"></param>
        [Route("invalidWeighingData/{shippingListId}"), HttpPost]
        public void InvalidWeighingData(int shippingListId)
        {
            // The id comes from the route segment, and nothing is returned to the client.
            Execute(() => _weighingDataModifyLogic.InvalidWeighingData(shippingListId));
        }
    }
}

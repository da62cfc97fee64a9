/*
 * Backs weighing-data correction under api/weighingDataModify. Shipping lists are paged and read
 * through the shipping list query service, and corrections and invalidation go to the modify
 * logic. Weighbridge choices come from the squad center query service, and product information
 * comes from the ERP proxy by contract number. Each action passes a single delegate to the
 * inherited Execute helper, and the controller holds nothing beyond its four injected services.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    [RoutePrefix("api/weighingDataModify")]
    public class WeighingDataModifyController : BaseApiController
    {
        private readonly IShippingListQueryService _shippingListQueryService;
        private readonly IWeighingDataModifyLogic _weighingDataModifyLogic;
        private readonly ISquadCenterQueryService _squadCenterQueryService;

        /// <summary>
        /// Used only by GetPurchaseCaseNumber.
        /// </summary>
        private readonly IErpProxy _erpProxy;

        public WeighingDataModifyController(IShippingListQueryService shippingListQueryService,
            IWeighingDataModifyLogic weighingDataModifyLogic,
            ISquadCenterQueryService squadCenterQueryService,
            IErpProxy erpProxy)
        {
            _shippingListQueryService = shippingListQueryService;
            _weighingDataModifyLogic = weighingDataModifyLogic;
            _squadCenterQueryService = squadCenterQueryService;
            _erpProxy = erpProxy;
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
            // Paging criteria arrive in the POST body; unlike WeighingReportQueryController, this
            // action fills in no distinguishing code names.
            return Execute(() => _shippingListQueryService.QueryShippingListByPage(command));
        }

        /// <summary>
        /// 根据ID查询发运单信息
        /// </summary>
        /// <param name="id">发运单ID</param>
        [Route("queryShippingListById/{id}"), HttpGet]
        public ShippingListViewModel QueryShippingListById(int id)
        {
            // Uses the query variant that leaves out pictures, whereas the report controller's
            // detail action calls QueryById.
            return Execute(() => _shippingListQueryService.QueryByIdWithoutPicture(id));
        }

        /// <summary>
        /// 修改称量数据
        /// </summary>
        /// <param name="command"></param>
        [Route("modifyWeighingData"), HttpPost]
        public void ModifyWeighingData([FromBody] ModifyWeighingDataCommand command)
        {
            // The correction command comes from the POST body and is passed on unchanged; nothing
            // is returned to the client.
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
            // Invalidation is keyed by the shipping list id in the route; for example,
            // invalidWeighingData/12 acts on shipping list 12.
            Execute(() => _weighingDataModifyLogic.InvalidWeighingData(shippingListId));
        }

        [HttpGet, Route("erpProductInfos")]
        public IEnumerable<ErpProductInfo> GetPurchaseCaseNumber(string purchaseCaseNumber)
        {
            // purchaseCaseNumber is a simple type, so Web API binds it from the query string, as
            // in erpProductInfos?purchaseCaseNumber=X, and it is passed on as the contract number.
            return Execute(() => _erpProxy.QueryProductInfoByContractNo(purchaseCaseNumber));
        }
    }
}

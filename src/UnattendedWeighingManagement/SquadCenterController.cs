/*
 * Backs the squad center screens under api/squadCenter, grouping weighbridge control, forced and
 * manual weighing, shipping list creation, ERP lookups and queue management. Scale changes, usage
 * status, manual weighing, raster ignoring and forced weight reads go to the squad center logic
 * service. Reads are split between the squad center query service and the shipping list query
 * service, and ERP product data is fetched through the ERP proxy. Nearly every action forwards its
 * arguments unchanged to one of these four dependencies inside the inherited Execute helper, so
 * the controller holds no state beyond them.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// 班长中心控制器
    /// </summary>
    [RoutePrefix("api/squadCenter")]
    public class SquadCenterController : BaseApiController
    {
        /// <summary>
        /// Source of the weighbridge, WeChat user, manual weighing and queue reads.
        /// </summary>
        private readonly ISquadCenterQueryService _squadCenterQueryService;
        /// <summary>
        /// Handles scale changes, usage status, manual weighing, shipping list creation, raster
        /// ignoring and forced weight reads.
        /// </summary>
        private readonly ISquadCenterLogic _squadCenterLogic;
        /// <summary>
        /// Used for shipping list lookups by plate number and by id.
        /// </summary>
        private readonly IShippingListQueryService _shippingListQueryService;
        /// <summary>
        /// Proxy to the ERP system, used here only for product and storeroom lookups.
        /// </summary>
        private readonly IErpProxy _erpProxy;

        public SquadCenterController(
            ISquadCenterQueryService squadCenterQueryService,
            ISquadCenterLogic squadCenterLogic,
            IShippingListQueryService shippingListQueryService,
            IErpProxy erpProxy)
        {
            _squadCenterQueryService = squadCenterQueryService;
            _squadCenterLogic = squadCenterLogic;
            _shippingListQueryService = shippingListQueryService;
            _erpProxy = erpProxy;
        }

        #region 计重管理

        /// <summary>
        /// 查询所有地秤
        /// </summary>
        [HttpGet]
        [Route("queryAllWeighbridge")]
        public IList<WeighbridgeForSquadCenterViewModel> QueryAllWeighbridge()
        {
            // Takes no parameters and returns the whole weighbridge list in the shape this screen
            // uses.
            return Execute(() => _squadCenterQueryService.QueryAllWeighbridge());
        }

        /// <summary>
        /// [计重管理][弹窗] - 地秤换秤
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("changeScale"), HttpPost]
        public void ChangeScale(ChangeScaleCommand command)
        {
            // The command is a complex type, so it binds from the body by default. The action
            // returns nothing.
            Execute(() => _squadCenterLogic.ChangeScale(command));
        }

        /// <summary>
        /// [计重管理][弹窗] - 置使用状态
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("changeWeighbridgeUsingStatus"), HttpPost]
        public void ChangeWeighbridgeUsingStatus(ChangeWeighbridgeUsingStatusCommand command)
        {
            Execute(() => _squadCenterLogic.ChangeWeighbridgeUsingStatus(command));
        }

        /// <summary>
        /// 手动称重
        /// </summary>
        [HttpPost]
        [Route("manualWeighing")]
        public ManualWeighingDto ManualWeighing(ManualWeighingCommand command)
        {
            // Unlike the other weighing commands, this one returns a ManualWeighingDto produced by
            // the logic service.
            return Execute(() => _squadCenterLogic.ManualWeighing(command));
        }

        #endregion

        #region 强制计重[运单管理] - 验单派发

        /// <summary>
        /// [计重管理][强制计重]查询派送单
        /// </summary>
        /// <param name="weighbridgeId">地磅id</param>
        /// <param name="plateNo">车牌号</param>
        /// <returns></returns>
        [Route("queryAllWeighbridge/{weighbridgeId}"), HttpGet]
        public ShippingListViewModel GetShippingListByPlateNo(int weighbridgeId, string plateNo)
        {
            // The route shares the queryAllWeighbridge prefix, but the extra {weighbridgeId}
            // segment keeps it distinct from the list action. plateNo comes from the query string
            // and is passed to GetActiveShippingListByPlateNo.
            return Execute(() => _shippingListQueryService.GetActiveShippingListByPlateNo(plateNo));
        }

        #endregion

        #region 人工称重

        /// <summary>
        /// [计重管理][人工称重] - 查询人工称重用户下拉
        /// </summary>
        /// <param name="paramDto">参数</param>
        /// <returns></returns>
        [Route("queryWeighbridgeForChange"), HttpPost]
        public IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange([FromBody] WeighbridgeForChangeDto paramDto)
        {
            // A lookup sent as a POST so the filter DTO can be read from the body.
            return Execute(() => _squadCenterQueryService.QueryWeighbridgeForChange(paramDto));
        }

        /// <summary>
        /// [计重管理][人工称重] - 查询毛重体积
        /// </summary>
        /// <param name="shippingListId">派送单Id</param>
        /// <param name="weighingTime">称重时间</param>
        /// <returns></returns>
        [Route("queryWeightRecordByShippingListAndTime"), HttpGet]
        public decimal? QueryWeightRecordByShippingListAndTime(int shippingListId, System.DateTime weighingTime)
        {
            // Both values come from the query string, so weighingTime must be in a form Web API
            // can parse into a DateTime. The result is nullable, and a null is handed back as is.
            return Execute(() => _squadCenterQueryService.QueryWeightRecordByShippingListAndTime(shippingListId, weighingTime));
        }

        /// <summary>
        /// [计重管理][人工称重] - 查询助手下拉
        /// </summary>
        /// <returns></returns>
        [Route("queryWeChatUser"), HttpGet]
        public IList<WeChatUserDropDownViewModel> QueryWeChatUser()
        {
            // This parameterless overload is reached through the queryWeChatUser route.
            return Execute(() => _squadCenterQueryService.QueryWeChatUser());
        }

        /// <summary>
        /// [计重管理][人工称重] - 模糊搜索人工称重下拉
        /// </summary>
        /// <param name="name">助手姓名</param>
        /// <returns></returns>
        [Route("fuzzySearchWeChatUser"), HttpGet]
        public IList<WeChatUserDropDownViewModel> QueryWeChatUser(string name)
        {
            // Shares its C# name with the parameterless action. Attribute routing tells the two
            // apart by route (fuzzySearchWeChatUser), not by signature.
            return Execute(() => _squadCenterQueryService.QueryWeChatUser(name));
        }

        /// <summary>
        /// [计重管理][人工称重] - 加载所有人工称重信息
        /// </summary>
        /// <param name="weChatUserId">人工称重用户ID</param>
        /// <returns></returns>
        [Route("queryManualWeighingInfo"), HttpGet]
        public ManualWeighingInfoViewModel QueryManualWeighingInfo(int weChatUserId)
        {
            // Looks up manual weighing details by WeChat user id. The sibling below does the same
            // by plate number.
            return Execute(() => _squadCenterQueryService.QueryManualWeighingInfo(weChatUserId));
        }

        /// <summary>
        /// [计重管理][人工称重] - 加载所有人工称重信息
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns></returns>
        [Route("queryManualWeighingInfoByPlate"), HttpGet]
        public ManualWeighingInfoViewModel QueryManualWeighingInfoByPlate(string plateNo)
        {
            return Execute(() => _squadCenterQueryService.QueryManualWeighingInfoByPlate(plateNo));
        }

        /// <summary>
        /// [计重管理][人工称重] - 查询根据助手可发布的地磅类型列表(车牌号模糊搜索)
        /// </summary>
        /// <param name="weChatUserId">助手id</param>
        /// <param name="weighbridgeId">地磅id</param>
        /// <returns></returns>
        [Route("queryWeighbridgeTypeForAddWeighbridgeApplication"), HttpGet]
        public WeighbridgeTypeForSelectViewModel QueryWeighbridgeTypeForAddWeighbridgeApplication(int weChatUserId, int weighbridgeId)
        {
            // Called directly instead of through Execute, so whatever Execute adds around the
            // other actions does not apply to this one.
            return _squadCenterQueryService.QueryWeighbridgeTypeForAddWeighbridgeApplication(weChatUserId, weighbridgeId);
        }

        /// <summary>
        /// [计重管理][人工称重] - 创建派车单
        /// </summary>
        /// <param name="weChatUserId">微信登录Id</param>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("addShippingList/{weChatUserId}"), HttpPost]
        public int AddShippingList(int weChatUserId, [FromBody] AddWeighApplicationCommand command)
        {
            // weChatUserId comes from the route and the command from the body. The int produced by
            // the logic's AddShippingList is returned.
            return Execute(() => _squadCenterLogic.AddShippingList(weChatUserId, command));
        }

        #endregion

        #region 派车单

        /// <summary>
        /// 查询erp物料信息
        /// </summary>
        [HttpGet]
        [Route("erpProductInfos")]
        public IEnumerable<ErpProductInfo> GetPurchaseCaseNumber(string purchaseCaseNumber)
        {
            // The query-string value purchaseCaseNumber is passed to the proxy as the contract
            // number for the product lookup.
            return Execute(() => _erpProxy.QueryProductInfoByContractNo(purchaseCaseNumber));
        }

        /// <summary>
        /// 查询原料库存hao标签
        /// </summary>
        [HttpGet]
        [Route("getProductStoreroom")]
        public ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode)
        {
            // Both codes are read from the query string and passed through in the same order.
            return Execute(() => _erpProxy.GetProductStoreroom(productCode, remarkCode));
        }

        #endregion

        #region 机器人管理 - 排队队列管理

        /// <summary>
        /// [机器人管理][排队队列管理] - 获取地磅队列信息
        /// </summary>
        /// <param name="id">派车单Id</param>
        /// <returns></returns>
        [Route("queryShippingListById/{id}"), HttpGet]
        public ShippingListViewModel QueryShippingListById(int id)
        {
            // Reads a single shipping list by the route id through the shipping list query
            // service.
            return Execute(() => _shippingListQueryService.QueryById(id));
        }

        /// <summary>
        /// [排队队列管理] - 忽略光栅
        /// </summary>
        /// <param name="weighbridgeId"></param>
        /// <returns></returns>
        [Route("ignoreRaster/{weighbridgeId}"), HttpPost]
        public void IgnoreRaster(int weighbridgeId)
        {
            // A POST with no body: the weighbridge id in the route is all the logic receives.
            Execute(() => _squadCenterLogic.IgnoreRaster(weighbridgeId));
        }

        /// <summary>
        /// [排队队列管理] - 获取重量
        /// </summary>
        /// <param name="weighbridgeId">地磅id</param>
        /// <returns></returns>
        [Route("forceGetWeight/{weighbridgeId}"), HttpPost]
        public void ForceGetWeight(int weighbridgeId)
        {
            // Returns nothing, so any weight the logic obtains is not sent back by this action.
            Execute(() => _squadCenterLogic.ForceGetWeight(weighbridgeId));
        }

        /// <summary>
        /// [排队队列管理] - 根据id查询队列
        /// </summary>
        /// <param name="weighbridgeId">地磅id</param>
        /// <returns></returns>
        [Route("getQueueOrderByWeighbridgeId"), HttpGet]
        public List<QueueOrderViewModel> GetQueueOrderByWeighbridgeId(int weighbridgeId)
        {
            // weighbridgeId is not in the route template, so it binds from the query string. The
            // result is returned as a concrete List.
            return Execute(() => _squadCenterQueryService.GetQueueOrderByWeighbridgeId(weighbridgeId));
        }

        #endregion
    }
}

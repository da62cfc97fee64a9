/*
 * Exposes ERP lookups over HTTP GET: departments, products, distinguishing codes, plants,
 * containers and shipments. These come straight from the ERP proxy. Transport bills, weight
 * confirmation, deliver-and-receive write-back and weight-scale sync go through the ERP logic
 * layer instead. Every action carries AllowAnonymous and wraps its single call in the base class's
 * Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using System.Web.Http;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// Each action route is relative to this prefix, so "units" is served at api/erp/units.
    /// </summary>
    [RoutePrefix("api/erp")]
    public class ErpController : BaseApiController
    {
        private readonly IErpProxy _erpProxy;
        private readonly IErpLogic _erpLogic;
        private readonly IShippingListQueryService _shippingListQueryService;

        private readonly IShippingListLogic _shippingListLogic;

        public ErpController(IErpProxy erpProxy, IErpLogic erpLogic, IShippingListQueryService shippingListQueryService, IShippingListLogic shippingListLogic)
        {
            _erpProxy = erpProxy;
            _erpLogic = erpLogic;
            _shippingListQueryService = shippingListQueryService;
            _shippingListLogic = shippingListLogic;
        }

        /// <summary>
        /// 获取所有单位
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("units")]
        public IEnumerable<ErpDepartmentInfo> GetUnits()
        {
            // Returns the proxy's department sequence unchanged, whatever its type.
            return Execute(() => _erpProxy.QueryDepartmentInfosWithoutRootDep());
        }

        /// <summary>
        /// 模糊查询部门
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("fuzzySearchUnits")]
        public IEnumerable<ErpDepartmentInfo> FuzzySearchUnits(string searchInput)
        {
            return Execute(() => _erpProxy.FuzzySearchDepartmentInfos(searchInput));
        }

        /// <summary>
        /// 获取采购合同编号
        /// </summary>
        /// <returns>查询ERP产品信息实体类集合</returns>
        [AllowAnonymous]
        [HttpGet]
        [Route("erpProductInfos")]
        public IEnumerable<ErpProductInfo> GetPurchaseCaseNumber(string purchaseCaseNumber)
        {
            // The query string value is used as a contract number to look up the products on that
            // contract.
            return Execute(() => _erpProxy.QueryProductInfoByContractNo(purchaseCaseNumber));
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("getProductStoreroom")]
        public ErpProductStoreroomInfo GetProductStoreroom(string productCode, string remarkCode)
        {
            return Execute(() => _erpProxy.GetProductStoreroom(productCode, remarkCode));
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("getShipPapers")]
        public List<Shipment> GetShipPapers(string carNo)
        {
            return Execute(() => _erpProxy.QueryShipment(carNo));
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("getShipPapersByNos")]
        public List<Shipment> GetShipPapersByNos(string shipPaperNoJsonStr)
        {
            return Execute(() =>
            {
                // The query value must be a JSON array of strings, such as ["A1","A2"]. A
                // malformed value makes the deserializer throw inside the Execute lambda. A
                // literal null yields a null list that is passed on unchecked.
                List<string> shipPaperNos = JsonConvert.DeserializeObject<List<string>>(shipPaperNoJsonStr);
                return _erpProxy.QueryShipment(shipPaperNos);
            });
        }

        /// <summary>
        /// 获取所有产品类别和所有确认重量依据信息
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getAllDistinguishingCode")]
        public List<ErpDistinguishingCode> QueryErpAllDistinguishingCode()
        {
            return Execute(() => _erpProxy.QueryErpAllDistinguishingCode());
        }

        /// <summary>
        /// 根据产品编码精确查询产品类别和确认重量依据信息对象
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getDistinguishingCodeByItemCode")]
        public ErpDistinguishingCode QueryErpDistinguishingCodeByItemCode(string itemCode)
        {
            return Execute(() => _erpProxy.QueryErpDistinguishingCodeByItemCode(itemCode));
        }

        /// <summary>
        /// 根据输入查询产品类别和确认重量依据信息
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getDistinguishingCode")]
        public List<ErpDistinguishingCode> QueryErpDistinguishingCode(string searchInput)
        {
            return Execute(() => _erpProxy.QueryErpDistinguishingCode(searchInput));
        }

        /// <summary>
        /// 获取所有品种代码
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getAllPlant")]
        public List<ErpPlant> QueryAllErpPlant()
        {
            return Execute(() => _erpProxy.QueryAllErpPlant());
        }

        /// <summary>
        /// 获取品种代码
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getPlant")]
        public List<ErpPlant> QueryErpPlant(string searchInput)
        {
            return Execute(() => _erpProxy.QueryErpPlant(searchInput));
        }

        /// <summary>
        /// 获取外包装容器
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getContainers")]
        public List<ErpContainer> QueryContainers()
        {
            return Execute(() => _erpProxy.QueryContainers());
        }

        /// <summary>
        /// 模糊查询包装容器
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("getContainersByFuzzySearch")]
        public List<ErpContainer> QueryContainersByFuzzySearch(string searchInput, string plantSaleCode, string purchaseCaseNumber)
        {
            return Execute(() => _erpProxy.QueryContainersByFuzzySearch(searchInput, plantSaleCode, purchaseCaseNumber));
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("transportationBills")]
        public List<TransportationBill> QueryTransportationBills(int? shippingListId)
        {
            return Execute(() =>
            {
                // ToList runs the query inside the Execute call rather than later during response
                // serialization.
                return _erpLogic.QueryShipBills(shippingListId).ToList();

            });

        }
        /// <summary>
        /// 读卡或者装车软件计量中间表传过来直接回写erp
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("writeBackAfterConfirm")]
        public void WriteBackAfterConfirm(int? shippingListId)
        {
            // The nullable id is passed on as is; this action does no null check and returns
            // nothing to the caller.
            Execute(() => _erpLogic.ConfirmWeight(shippingListId));

        }

        [AllowAnonymous]
        [HttpGet]
        [Route("writeBackAfterDeliverAndReceive")]
        public void DeliverAndReceiveConfirm(string shippingListAggregateRootId, int? type)
        {
            // Both values are forwarded unchanged; type may be null, and any meaning of its values
            // is left to the logic layer.
            Execute(() => _erpLogic.DeliverAndReceiveConfirm(shippingListAggregateRootId, type));

        }

        [AllowAnonymous]
        [HttpGet]
        [Route("productPlant")]
        public ErpPlant GetPlantByProductNoAndSaleCode(string productNo, string remarkCode)
        {
            return Execute(() =>
            {
                // Only the first matching plant is returned, or null when the proxy finds none.
                return _erpProxy.QueryPlantByProductNoAndSaleCode(productNo, remarkCode).FirstOrDefault();
            });

        }

        [AllowAnonymous]
        [HttpGet]
        [Route("allProducts")]
        public IEnumerable<ErpAllProductInfo> GetAllProductInfos(string productNo, string productName)
        {
            // Shares its method name with the next action; Web API tells them apart only by their
            // different routes and query parameters.
            return Execute(() => _erpProxy.QueryAllProductInfos(productNo, productName).ToList());
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("fuzzyQueryAllProducts")]
        public IEnumerable<ErpAllProductInfo> GetAllProductInfos(string searchText)
        {
            // The single search text goes to the one-argument proxy overload, and ToList
            // materializes the result inside Execute.
            return Execute(() => _erpProxy.QueryAllProductInfos(searchText).ToList());
        }
        [AllowAnonymous]
        [HttpGet]
        [Route("testSp")]
        //测试更新sp存储过程
        public ErpSLSMWeightScale GetSp()
        {
            return Execute(() =>
            {
                // Always queries with the fixed value 157; the endpoint reads nothing from the
                // request.
                return _erpProxy.GetErpSLSMWeightScale(157);
            });
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("syncErpWeightScale")]
        public void SyncErpWeightScale(Guid aggregateRootId)
        {
            // The aggregate root id is forwarded unchanged, and the action returns nothing, so a
            // caller sees only success or an error response.
            Execute(() => _erpLogic.SyncErpWeightScale(aggregateRootId));
        }
    }
}

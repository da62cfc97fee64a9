/*
 * Serves weighing report queries by reading shipping lists from the query service and filling in
 * ERP details before returning them. Distinguishing code names come from the ERP's full code list,
 * matched on CodeItem, for both paged and single results; that list also goes to the Excel export.
 * Ship papers are enriched from one batch ERP shipment query. Transport bills and the ERP rewrite
 * go through the ERP logic service; the rewrite and the export both run outside Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using Castle.Core.Internal;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// 称量数据报表查询
    /// </summary>
    [RoutePrefix("api/weighingReportQuery")]
    public class WeighingReportQueryController : BaseApiController
    {
        private readonly IShippingListQueryService _shippingListQueryService;
        private readonly IErpProxy _erpProxy;
        private readonly IErpLogic _erpLogic;

        public WeighingReportQueryController(IShippingListQueryService shippingListQueryService,
            IErpProxy erpProxy,
            IErpLogic erpLogic)
        {
            _shippingListQueryService = shippingListQueryService;
            _erpProxy = erpProxy;
            _erpLogic = erpLogic;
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
            return Execute(() =>
            {
                var collection = _shippingListQueryService.QueryShippingListByPage(command);
                // The whole code list is fetched once per page request, not once per row, and then
                // searched in memory for each row.
                var dic = _erpProxy.QueryErpAllDistinguishingCode();

                foreach (var shippingList in collection.Results)
                {
                    // Rows with a null or empty code keep whatever DistinguishingCodeName they
                    // already had.
                    if (!shippingList.DistinguishingCode.IsNullOrEmpty())
                    {
                        // Takes the first entry whose CodeItem equals the row's code; if none
                        // matches, ?. yields null, so a row coded B against a list holding only A
                        // gets a null name.
                        shippingList.DistinguishingCodeName =
                            dic.FirstOrDefault(x => x.CodeItem.Equals(shippingList.DistinguishingCode))?.CodeName;
                    }
                }

                // The rows were changed in place, so the same collection object goes back with the
                // names filled in.
                return collection;
            });
        }

        /// <summary>
        /// 根据ID查询发运单信息
        /// </summary>
        /// <param name="id">发运单ID</param>
        [Route("queryShippingListById/{id}"), HttpGet]
        public ShippingListViewModel QueryShippingListById(int id)
        {
            return Execute(() =>
            {
                var shippingList = _shippingListQueryService.QueryById(id);

                // Unlike the paged action, this fetches the ERP list only when the record has a
                // code, so records without one cost no ERP call.
                if (!shippingList.DistinguishingCode.IsNullOrEmpty())
                {
                    var dic = _erpProxy.QueryErpAllDistinguishingCode();
                    shippingList.DistinguishingCodeName =
                        dic.FirstOrDefault(x => x.CodeItem.Equals(shippingList.DistinguishingCode))?.CodeName;
                }

                return shippingList;
            });
        }

        /// <summary>
        /// 如果业务类型为铁路则显示出铁路运单号
        /// </summary>
        /// <param name="id">发运单ID</param>
        [Route("getTransportation"), HttpGet]
        public List<TransportationBill> GetTransportation(int id)
        {
            // The id comes from the query string; ToList materializes whatever sequence the logic
            // returns before it leaves Execute.
            return Execute(() => _erpLogic.QueryShipBills(id).ToList());
        }

        /// <summary>
        ///  生成图片二进制流
        /// </summary>
        [Route("getBillSignaturePhoto"), HttpGet]
        public PictureViewModel GetBillSignaturePhoto(string photoName)
        {
            return Execute(() => _shippingListQueryService.GetBillSignaturePhoto(photoName));
        }

        /// <summary>
        /// 根据发运单ID查询最后一次关联的发运单
        /// </summary>
        /// <returns></returns>
        [Route("getShipPaperByShippingListId/{shippingListId}"), HttpGet]
        public List<ShipPaperViewModel> GetShipPaperByShippingListId(int shippingListId)
        {
            return Execute(() =>
            {
                var list = _shippingListQueryService.GetShipPaperByShippingListId(shippingListId);

                // Null and empty results are returned as they are, and the ERP call is skipped.
                if (list == null || list.Count == 0)
                {
                    return list;
                }

                // All paper numbers go to the ERP in one query rather than one call per paper.
                var no = list.Select(x => x.ShipPaperNo).ToList();

                var shipments = _erpProxy.QueryShipment(no);

                list.ForEach(x =>
                {
                    // Each entry gets a new GUID before the match check, so papers with no ERP
                    // shipment still carry a UniqueId.
                    x.UniqueId = Guid.NewGuid().ToString();

                    var shipment = shipments.FirstOrDefault(y => y.No.Equals(x.ShipPaperNo));

                    // This return only ends the lambda for the current entry; unmatched papers
                    // keep their own fields and stay in the list.
                    if (shipment == null) return;

                    x.No = shipment.No;
                    x.IsSellDomwstically = shipment.IsSellDomwstically;
                    x.IsSellDomwsticallyText = shipment.IsSellDomwstically ? "内销" : "外销";
                    x.CutomerName = shipment.CutomerName;
                    x.ShipmentDate = shipment.ShipmentDate;
                    // The text form keeps only the date part, in yyyy-MM-dd form, and drops any
                    // time of day.
                    x.ShipmentDateText = shipment.ShipmentDate.ToString("yyyy-MM-dd");
                    x.Products = shipment.Products;
                    x.TransportationManagementOffice = shipment.TransportationManagementOffice;
                    x.WarehouseManagementUnit = shipment.WarehouseManagementUnit;
                    x.Carrier = shipment.Carrier;
                    x.LoadingAndOutgoingPort = shipment.LoadingAndOutgoingPort;
                    x.Total = shipment.Total;
                    x.TotalNetWeight = shipment.TotalNetWeight;
                    x.TotalGrossWeight = shipment.TotalGrossWeight;
                    x.CarDealership = shipment.CarDealership;
                    x.DeliveryMethod = shipment.DeliveryMethod;
                });

                return list;
            });
        }

        /// <summary>
        /// 根据查询条件导出发运单信息
        /// </summary>
        [Route("exportShippingList"), HttpPost]
        public HttpResponseMessage GetExcel([FromBody] ShippingListByPageDto command)
        {
            // The ERP code list is fetched on every export and passed in with the query criteria.
            var dic = _erpProxy.QueryErpAllDistinguishingCode();
            var memoryStream = _shippingListQueryService.GetExcel(command, dic);
            var response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new ByteArrayContent(memoryStream.ToArray());
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            response.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            return response;
        }

        /// <summary>
        /// 重写称量数据合同等信息到ERP系统
        /// </summary>
        /// <param name="shippingListId"></param>
        [Route("rewriteWeighingDataToErp/{shippingListId}"), HttpPost]
        public void RewriteWeighingDataToErp(int shippingListId)
        {
            // Runs without Execute and returns nothing, so any exception from the logic goes
            // straight to Web API.
            _erpLogic.RewriteWeighingDataToErp(shippingListId);
        }
    }
}

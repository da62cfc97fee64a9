/*
 * Contracts for shipping list lookups and for the squad centre screens of unattended weighing,
 * such as weighbridges, WeChat users, manual weighing and queue order. Return types mix view
 * models, PagedCollection and a nullable decimal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface IShippingListQueryService
    {
        /// <summary>
        /// Looks up a shipping list by plate number rather than by id.
        /// </summary>
        ShippingListViewModel GetActiveShippingListByPlateNo(string plateNo);
        ShippingListViewModel QueryById(int id);
        /// <summary>
        /// Returns the same view model as QueryById.
        /// </summary>
        ShippingListViewModel QueryByIdWithoutPicture(int id);
        /// <summary>
        /// Paged results as a PagedCollection; the method below takes the same DTO but returns a
        /// pagination view model.
        /// </summary>
        PagedCollection<ShippingListPageViewModel> QueryShippingListByPage(ShippingListByPageDto dto);
        ShippingListPaginationViewModel GetShippingListByPage(ShippingListByPageDto dto);
        PictureViewModel GetBillSignaturePhoto(string photoName);
        List<ShipPaperViewModel> GetShipPaperByShippingListId(int shippingListId);
        /// <summary>
        /// The export takes a list of ErpDistinguishingCode values in addition to the filters.
        /// </summary>
        MemoryStream GetExcel(ShippingListByPageDto dto, List<ErpDistinguishingCode> codes);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement
{
    public interface ISquadCenterQueryService
    {
        IList<WeighbridgeForSquadCenterViewModel> QueryAllWeighbridge();
        IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange(WeighbridgeForChangeDto dto);
        /// <summary>
        /// Nullable result: there may be no weight for the given shipping list and time.
        /// </summary>
        decimal? QueryWeightRecordByShippingListAndTime(int shippingListId, DateTime weighingTime);
        IList<WeChatUserDropDownViewModel> QueryWeChatUser();
        /// <summary>
        /// Overload of the parameterless form that takes a name.
        /// </summary>
        IList<WeChatUserDropDownViewModel> QueryWeChatUser(string name);
        ManualWeighingInfoViewModel QueryManualWeighingInfo(int weChatUserId);
        /// <summary>
        /// Manual weighing info can be looked up by plate number as well as by WeChat user id.
        /// </summary>
        ManualWeighingInfoViewModel QueryManualWeighingInfoByPlate(string plateNo);
        WeighbridgeTypeForSelectViewModel QueryWeighbridgeTypeForAddWeighbridgeApplication(int weChatUserId, int weighbridgeId);
        List<QueueOrderViewModel> GetQueueOrderByWeighbridgeId(int weighbridgeId);
    }
}

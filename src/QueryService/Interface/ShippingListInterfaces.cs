using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    /// <summary>Reads of shipping lists. Partial: a later step adds its members in a file of its own.</summary>
    public partial interface IShippingListQueryService
    {
        ShippingListViewModel GetActiveShippingListByPlateNo(string plateNo);
        ShippingListViewModel QueryById(int id);
        ShippingListViewModel QueryByIdWithoutPicture(int id);
        PagedCollection<ShippingListPageViewModel> QueryShippingListByPage(ShippingListByPageDto dto);
        ShippingListPaginationViewModel GetShippingListByPage(ShippingListByPageDto dto);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement
{
    public interface ISquadCenterQueryService
    {
        IList<WeighbridgeForSquadCenterViewModel> QueryAllWeighbridge();
        IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange(WeighbridgeForChangeDto dto);
        decimal? QueryWeightRecordByShippingListAndTime(int shippingListId, DateTime weighingTime);
        IList<WeChatUserDropDownViewModel> QueryWeChatUser();
        IList<WeChatUserDropDownViewModel> QueryWeChatUser(string name);
        ManualWeighingInfoViewModel QueryManualWeighingInfo(int weChatUserId);
        ManualWeighingInfoViewModel QueryManualWeighingInfoByPlate(string plateNo);
        WeighbridgeTypeForSelectViewModel QueryWeighbridgeTypeForAddWeighbridgeApplication(int weChatUserId, int weighbridgeId);
        List<QueueOrderViewModel> GetQueueOrderByWeighbridgeId(int weighbridgeId);
    }
}

using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using System.ComponentModel;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public partial class ShippingListQueryService : QueryServiceBase, IShippingListQueryService
    {
        internal const string Select = @"select s.*, c.Name CompanyName, w.Name WeighbridgeName, u.Name WeChatUserName from ShippingList s
            left join Company c on c.Id=s.CompanyId left join Weighbridge w on w.Id=s.WeighbridgeId left join WeChatUser u on u.Id=s.WeChatUserId";

        internal const string Filter = Select + @"
            where (@PlateNo is null or s.PlateNo like concat('%',@PlateNo,'%'))
            and (@DriverName is null or s.DriverName like concat('%',@DriverName,'%'))
            and (@CompanyId is null or s.CompanyId=@CompanyId)
            and (@CompanyName is null or c.Name like concat('%',@CompanyName,'%'))
            and (@WeighbridgeId is null or s.WeighbridgeId=@WeighbridgeId)
            and (@WeighingType is null or s.WeighingType=@WeighingType)
            and (@Status is null or s.Status=@Status)
            and (@PurchaseCaseNumber is null or s.PurchaseCaseNumber like concat('%',@PurchaseCaseNumber,'%'))
            and (@ProductName is null or s.ProductName like concat('%',@ProductName,'%'))
            and (@DistinguishingCode is null or s.DistinguishingCode=@DistinguishingCode)
            and (@StartTime is null or s.CreateTime>=@StartTime) and (@EndTime is null or s.CreateTime<=@EndTime)";

        /// <summary>The description of an enum value (its Description attribute), as display text.</summary>
        internal static string Describe(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : ((DescriptionAttribute)field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault())?.Description;
        }

        internal static TList Named<TList>(TList items) where TList : IEnumerable<ShippingListPageViewModel>
        {
            foreach (var item in items)
            {
                item.StatusName = Describe(item.Status);
                item.WeighingTypeName = Describe(item.WeighingType);
            }
            return items;
        }

        public ShippingListViewModel GetActiveShippingListByPlateNo(string plateNo)
        {
            return Named(Query<ShippingListViewModel>(Select + " where s.PlateNo=@plateNo and s.Status in (1,2) order by s.Id desc limit 1",
                new { plateNo })).FirstOrDefault();
        }

        public ShippingListViewModel QueryById(int id)
        {
            var shippingList = Named(Query<ShippingListViewModel>(Select + " where s.Id=@id", new { id })).FirstOrDefault();
            if (shippingList == null)
                throw new KeyNotFoundException("派车单不存在");
            return shippingList;
        }

        public ShippingListViewModel QueryByIdWithoutPicture(int id)
        {
            var shippingList = QueryById(id);
            shippingList.FirstWeighingPicture = shippingList.SecondWeighingPicture = shippingList.SignaturePicture = null;
            return shippingList;
        }

        public PagedCollection<ShippingListPageViewModel> QueryShippingListByPage(ShippingListByPageDto dto)
        {
            dto = dto ?? new ShippingListByPageDto();
            var page = Page<PagedCollection<ShippingListPageViewModel>, ShippingListPageViewModel>(Filter, dto, dto, "CreateTime desc, Id desc");
            Named(page.Results);
            return page;
        }

        public ShippingListPaginationViewModel GetShippingListByPage(ShippingListByPageDto dto)
        {
            dto = dto ?? new ShippingListByPageDto();
            var page = Page<ShippingListPaginationViewModel, ShippingListViewModel>(Filter, dto, dto, "CreateTime desc, Id desc");
            Named(page.Results);
            return page;
        }
    }

    public class SquadCenterQueryService : QueryServiceBase, ISquadCenterQueryService
    {
        private const string Active = "s.Status in (1,2)";

        public IList<WeighbridgeForSquadCenterViewModel> QueryAllWeighbridge()
        {
            return Query<WeighbridgeForSquadCenterViewModel>(@"select w.Id, w.Name, w.Code, w.IsUsing, w.PendingRequest,
                (select count(*) from ShippingList s where s.WeighbridgeId=w.Id and " + Active + ") QueueCount from Weighbridge w order by w.Id");
        }

        public IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange(WeighbridgeForChangeDto dto)
        {
            return Query<WeighbridgeDropDownViewModel>(@"select Id, Name from Weighbridge w where IsUsing=1
                and (@WeighbridgeId is null or Id<>@WeighbridgeId)
                and (@WeighingType is null or exists (select 1 from WeighingSetting ws where ws.Type=@WeighingType and find_in_set(w.Id, ws.WeighbridgeIds)))
                order by Id", dto ?? new WeighbridgeForChangeDto());
        }

        public decimal? QueryWeightRecordByShippingListAndTime(int shippingListId, DateTime weighingTime)
        {
            return QueryFirst<decimal?>(@"select case when timestampdiff(second, FirstWeighingTime, @weighingTime)=0 then FirstWeight
                when timestampdiff(second, SecondWeighingTime, @weighingTime)=0 then SecondWeight end from ShippingList where Id=@shippingListId",
                new { shippingListId, weighingTime });
        }

        public IList<WeChatUserDropDownViewModel> QueryWeChatUser()
        {
            return QueryWeChatUser(null);
        }

        public IList<WeChatUserDropDownViewModel> QueryWeChatUser(string name)
        {
            return Query<WeChatUserDropDownViewModel>(@"select Id, Name, PhoneNumber from WeChatUser where IsInBlackList=0
                and (@name is null or Name like concat('%',@name,'%')) order by Name, Id", new { name });
        }

        public ManualWeighingInfoViewModel QueryManualWeighingInfo(int weChatUserId)
        {
            var info = QueryFirst<ManualWeighingInfoViewModel>("select Id WeChatUserId, Name WeChatUserName, PhoneNumber from WeChatUser where Id=@weChatUserId",
                new { weChatUserId });
            if (info == null)
                throw new KeyNotFoundException("微信用户不存在");
            info.ShippingLists = ActiveShippingLists("s.WeChatUserId=@weChatUserId", new { weChatUserId });
            return info;
        }

        public ManualWeighingInfoViewModel QueryManualWeighingInfoByPlate(string plateNo)
        {
            var shippingLists = ActiveShippingLists("s.PlateNo=@plateNo", new { plateNo });
            if (shippingLists.Count == 0)
                throw new KeyNotFoundException("该车辆没有未完成的派车单");
            var info = QueryFirst<ManualWeighingInfoViewModel>("select Id WeChatUserId, Name WeChatUserName, PhoneNumber from WeChatUser where Id=@WeChatUserId",
                new { shippingLists[0].WeChatUserId }) ?? new ManualWeighingInfoViewModel();
            info.ShippingLists = shippingLists;
            return info;
        }

        private static List<ShippingListViewModel> ActiveShippingLists(string where, object param)
        {
            return ShippingListQueryService.Named(Query<ShippingListViewModel>(
                ShippingListQueryService.Select + " where " + Active + " and " + where + " order by s.Id desc", param));
        }

        public WeighbridgeTypeForSelectViewModel QueryWeighbridgeTypeForAddWeighbridgeApplication(int weChatUserId, int weighbridgeId)
        {
            return new WeighbridgeTypeForSelectViewModel
            {
                WeighbridgeTypes = Query<int>("select Type from WeighingSetting where find_in_set(@weighbridgeId, WeighbridgeIds) order by Type", new { weighbridgeId })
                    .Select(t => new DropDownViewModel { Id = t.ToString(), Name = ShippingListQueryService.Describe((WeighbridgeType)t) }).ToList(),
                PlateNos = Query<string>("select distinct PlateNo from ShippingList where WeChatUserId=@weChatUserId order by PlateNo", new { weChatUserId })
            };
        }

        public List<QueueOrderViewModel> GetQueueOrderByWeighbridgeId(int weighbridgeId)
        {
            var queue = Query<QueueOrderViewModel>(@"select QueueOrder, Id ShippingListId, PlateNo, DriverName, Status, CreateTime from ShippingList s
                where WeighbridgeId=@weighbridgeId and " + Active + " and QueueOrder is not null order by QueueOrder", new { weighbridgeId });
            queue.ForEach(x => x.StatusName = ShippingListQueryService.Describe(x.Status));
            return queue;
        }
    }
}

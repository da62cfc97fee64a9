/*
 * Reads shipping lists, and the queue and weighbridge data around them, for the office pages and
 * the squad centre. Select joins the company, weighbridge and user names onto each list. Filter
 * adds the optional search conditions and feeds both the paged views and the Excel export. Active
 * limits rows to the open statuses 1 and 2. Most list results pass through Named, which fills the
 * status and weighing-type display names from the enums' Description attributes.
 * GetBillSignaturePhoto reads pictures through the inherited Picture helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALNOVO.Common.File;
using JALNOVO.Common.Web;
using System.ComponentModel;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    /// <summary>Reads of shipping lists and of the squad centre.</summary>
    public class ShippingListQueryService : PictureQueryServiceBase, IShippingListQueryService, ISquadCenterQueryService
    {
        /// <summary>
        /// These are left joins, so a list whose company, weighbridge or user row is missing still
        /// comes back, with null names.
        /// </summary>
        internal const string Select = @"select s.*, c.Name CompanyName, w.Name WeighbridgeName, u.Name WeChatUserName from ShippingList s
            left join Company c on c.Id=s.CompanyId left join Weighbridge w on w.Id=s.WeighbridgeId left join WeChatUser u on u.Id=s.WeChatUserId";

        /// <summary>
        /// Each condition is skipped when its parameter is null, so an empty DTO matches every
        /// list. Text fields match anywhere in the value; ids, type, status and code match exactly.
        /// The CreateTime range includes both ends.
        /// </summary>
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

        /// <summary>
        /// Status 1 and 2 are the states counted as open. Queue counts, queue order, plate lookups
        /// and manual weighing all share this test.
        /// </summary>
        private const string Active = "s.Status in (1,2)";

        /// <summary>
        /// The file operator goes to the picture base, which GetBillSignaturePhoto reads through.
        /// </summary>
        public ShippingListQueryService(IFileOperator fileOperator) : base(fileOperator)
        {
        }

        /// <summary>The Description attribute of an enum value, as display text.</summary>
        internal static string Describe(Enum value) =>
            ((DescriptionAttribute)value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault())?.Description;

        /// <summary>
        /// Changes the items in place and returns the same collection, so a query can be wrapped in
        /// it directly. Describe gives null for a value that has no Description.
        /// </summary>
        internal static TList Named<TList>(TList items) where TList : IEnumerable<ShippingListPageViewModel>
        {
            foreach (var item in items)
            {
                item.StatusName = Describe(item.Status);
                item.WeighingTypeName = Describe(item.WeighingType);
            }
            return items;
        }

        /// <summary>
        /// Returns the plate's newest open list, since ActiveShippingLists orders by Id descending.
        /// Returns null when the plate has none.
        /// </summary>
        public ShippingListViewModel GetActiveShippingListByPlateNo(string plateNo) => ActiveShippingLists("s.PlateNo=@plateNo", new { plateNo }).FirstOrDefault();

        /// <summary>
        /// Throws KeyNotFoundException instead of returning null, which QueryByIdWithoutPicture
        /// relies on before touching the result.
        /// </summary>
        public ShippingListViewModel QueryById(int id) =>
            Named(Query<ShippingListViewModel>(Select + " where s.Id=@id", new { id })).FirstOrDefault() ?? throw new KeyNotFoundException("派车单不存在");

        public ShippingListViewModel QueryByIdWithoutPicture(int id)
        {
            var shippingList = QueryById(id);
            // The query still loads the three pictures; clearing them here only keeps them out of
            // what is returned.
            shippingList.FirstWeighingPicture = shippingList.SecondWeighingPicture = shippingList.SignaturePicture = null;
            return shippingList;
        }

        /// <summary>
        /// Both paged reads share ByPage and differ only in their page and item types.
        /// </summary>
        public PagedCollection<ShippingListPageViewModel> QueryShippingListByPage(ShippingListByPageDto dto) =>
            ByPage<PagedCollection<ShippingListPageViewModel>, ShippingListPageViewModel>(dto);

        public ShippingListPaginationViewModel GetShippingListByPage(ShippingListByPageDto dto) => ByPage<ShippingListPaginationViewModel, ShippingListViewModel>(dto);

        private static TPage ByPage<TPage, TItem>(ShippingListByPageDto dto)
            where TPage : PagedCollection<TItem>, new() where TItem : ShippingListPageViewModel
        {
            // A null DTO becomes an empty one. Page then gets non-null parameters, and every
            // Filter condition is skipped.
            dto = dto ?? new ShippingListByPageDto();
            // The DTO serves as both the SQL parameters and the paging input. Without an
            // OrderProperty that names a column, lists come newest first, with Id breaking ties.
            var page = Page<TPage, TItem>(Filter, dto, dto, "CreateTime desc, Id desc");
            // Page returns raw codes, so the names are filled afterwards. Page maps ordering by
            // StatusName to the Status column.
            Named(page.Results);
            return page;
        }

        /// <summary>
        /// QueueCount counts each weighbridge's open lists with a correlated subquery; a
        /// weighbridge with none shows 0.
        /// </summary>
        public IList<WeighbridgeForSquadCenterViewModel> QueryAllWeighbridge() => Query<WeighbridgeForSquadCenterViewModel>(
            "select w.*, (select count(*) from ShippingList s where s.WeighbridgeId=w.Id and " + Active + ") QueueCount from Weighbridge w order by w.Id");

        /// <summary>
        /// Lists the weighbridges in use, except the one given. When a type is given, it keeps only
        /// those whose Id find_in_set locates in that type's WeighbridgeIds list.
        /// </summary>
        public IList<WeighbridgeDropDownViewModel> QueryWeighbridgeForChange(WeighbridgeForChangeDto dto) => Query<WeighbridgeDropDownViewModel>(
            @"select Id, Name from Weighbridge w where IsUsing=1 and (@WeighbridgeId is null or Id<>@WeighbridgeId)
            and (@WeighingType is null or exists (select 1 from WeighingSetting ws where ws.Type=@WeighingType and find_in_set(w.Id, ws.WeighbridgeIds)))
            order by Id", dto ?? new WeighbridgeForChangeDto());

        /// <summary>
        /// Compares the time, to the second, with the first and then the second weighing. No match,
        /// or no such list, gives null.
        /// </summary>
        public decimal? QueryWeightRecordByShippingListAndTime(int shippingListId, DateTime weighingTime) => QueryFirst<decimal?>(
            @"select case when timestampdiff(second, FirstWeighingTime, @weighingTime)=0 then FirstWeight
            when timestampdiff(second, SecondWeighingTime, @weighingTime)=0 then SecondWeight end from ShippingList where Id=@shippingListId",
            new { shippingListId, weighingTime });

        public IList<WeChatUserDropDownViewModel> QueryWeChatUser() => QueryWeChatUser(null);

        /// <summary>
        /// Leaves out blacklisted users and orders by name, then Id. A null name returns every
        /// remaining user.
        /// </summary>
        public IList<WeChatUserDropDownViewModel> QueryWeChatUser(string name) => Query<WeChatUserDropDownViewModel>(
            "select Id, Name, PhoneNumber from WeChatUser where IsInBlackList=0 and (@name is null or Name like concat('%',@name,'%')) order by Name, Id", new { name });

        public ManualWeighingInfoViewModel QueryManualWeighingInfo(int weChatUserId)
        {
            // Unlike the lookup by plate, a missing user throws here instead of giving an empty
            // header.
            var info = WeChatUserInfo(weChatUserId) ?? throw new KeyNotFoundException("微信用户不存在");
            info.ShippingLists = ActiveShippingLists("s.WeChatUserId=@weChatUserId", new { weChatUserId });
            return info;
        }

        public ManualWeighingInfoViewModel QueryManualWeighingInfoByPlate(string plateNo)
        {
            // Open lists come newest first. The first list's user fills the header, and finding no
            // list throws.
            var shippingLists = ActiveShippingLists("s.PlateNo=@plateNo", new { plateNo });
            if (shippingLists.Count == 0)
                throw new KeyNotFoundException("该车辆没有未完成的派车单");
            // A list with no user, or whose user row is not found, still returns its lists under
            // an empty header.
            var info = WeChatUserInfo(shippingLists[0].WeChatUserId) ?? new ManualWeighingInfoViewModel();
            info.ShippingLists = shippingLists;
            return info;
        }

        private static ManualWeighingInfoViewModel WeChatUserInfo(int? id) =>
            QueryFirst<ManualWeighingInfoViewModel>("select Id WeChatUserId, Name WeChatUserName, PhoneNumber from WeChatUser where Id=@id", new { id });

        /// <summary>
        /// The caller's where text is appended as plain SQL after Active, with its values bound
        /// through param.
        /// </summary>
        private static List<ShippingListViewModel> ActiveShippingLists(string where, object param) =>
            Named(Query<ShippingListViewModel>(Select + " where " + Active + " and " + where + " order by s.Id desc", param));

        /// <summary>
        /// The types are the WeighingSetting rows whose WeighbridgeIds list holds the weighbridge.
        /// The plates are every distinct plate the user has on any list, open or not.
        /// </summary>
        public WeighbridgeTypeForSelectViewModel QueryWeighbridgeTypeForAddWeighbridgeApplication(int weChatUserId, int weighbridgeId) => new WeighbridgeTypeForSelectViewModel
        {
            WeighbridgeTypes = Query<int>("select Type from WeighingSetting where find_in_set(@weighbridgeId, WeighbridgeIds) order by Type", new { weighbridgeId })
                .Select(t => new DropDownViewModel { Id = t.ToString(), Name = Describe((WeighbridgeType)t) }).ToList(),
            PlateNos = Query<string>("select distinct PlateNo from ShippingList where WeChatUserId=@weChatUserId order by PlateNo", new { weChatUserId })
        };

        public List<QueueOrderViewModel> GetQueueOrderByWeighbridgeId(int weighbridgeId)
        {
            // Only open lists that hold a queue position are read, in queue order.
            var queue = Query<QueueOrderViewModel>(@"select QueueOrder, Id ShippingListId, PlateNo, DriverName, Status, CreateTime from ShippingList s
                where WeighbridgeId=@weighbridgeId and " + Active + " and QueueOrder is not null order by QueueOrder", new { weighbridgeId });
            queue.ForEach(x => x.StatusName = Describe(x.Status));
            return queue;
        }

        /// <summary>
        /// Blank and whitespace names become null and are passed to Picture along with the message
        /// for that case.
        /// </summary>
        public PictureViewModel GetBillSignaturePhoto(string photoName) =>
            Picture(string.IsNullOrWhiteSpace(photoName) ? null : photoName, "图片名称不能为空");

        /// <summary>
        /// The ship papers of the shipping list's last link.
        /// </summary>
        public List<ShipPaperViewModel> GetShipPaperByShippingListId(int shippingListId) => Query<ShipPaperViewModel>(@"select ShippingListId, ShipPaperNo, LinkTime
            from ShippingListShipPaper where ShippingListId=@shippingListId and LinkTime=(select max(LinkTime) from ShippingListShipPaper where ShippingListId=@shippingListId)
            order by Id", new { shippingListId });

        /// <summary>
        /// Exports every filtered row without paging, in the paged view's default order.
        /// </summary>
        public MemoryStream GetExcel(ShippingListByPageDto dto, List<ErpDistinguishingCode> codes)
        {
            // A null DTO exports every shipping list.
            var rows = Named(Query<ShippingListPageViewModel>(Filter + " order by s.CreateTime desc, s.Id desc", dto ?? new ShippingListByPageDto()));
            // Distinguishing codes show the matching ERP code name when codes holds one, else the
            // raw code. A null codes list leaves every code raw.
            return ExcelHelper.Write(
                new[] { "车牌号", "司机", "单位", "地磅", "称重类型", "合同号", "产品", "区分码", "一次重量", "一次称重时间", "二次重量", "二次称重时间", "净重", "状态", "创建时间" },
                rows.Select(x => new object[]
                {
                    x.PlateNo, x.DriverName, x.CompanyName, x.WeighbridgeName, x.WeighingTypeName, x.PurchaseCaseNumber, x.ProductName,
                    codes?.FirstOrDefault(c => c.CodeItem == x.DistinguishingCode)?.CodeName ?? x.DistinguishingCode,
                    x.FirstWeight, x.FirstWeighingTime, x.SecondWeight, x.SecondWeighingTime, x.NetWeight, x.StatusName, x.CreateTime
                }));
        }
    }
}

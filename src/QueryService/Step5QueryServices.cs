using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class EnterpriseWeChatQueryService : QueryServiceBase, IEnterpriseWeChatQueryService
    {
        public List<string> getDepNoById(int id)
        {
            return Query<string>(@"select d.DeptNo from EnterpriseWeChatDepartment d join EnterpriseWeChatPermissions p on p.Id=d.EnterpriseWeChatPermissionsId
                where p.EnterpriseWeChatId=@id order by d.DeptNo", new { id });
        }

        /// <summary>
        /// A page of users by name; with a company name, only those in the departments it found.
        /// </summary>
        public EnterpriseWeChatPaginationViewModel GetEnterpriseWeChatByPage(EnterpriseWeChatByPageDto dto, List<string> deptNos)
        {
            dto = dto ?? new EnterpriseWeChatByPageDto();
            return Page<EnterpriseWeChatPaginationViewModel, EnterpriseWeChatViewModel>(@"select * from EnterpriseWeChat
                where (@Name is null or Name like concat('%',@Name,'%')) and (@CompanyName is null or @CompanyName='' or DeptNo in @deptNos)",
                new { dto.Name, dto.CompanyName, deptNos }, dto, "CreateTime desc");
        }

        public bool IsEnterpriseWeChatDepartment(int permissionsId, string deptNo)
        {
            return QueryFirst<int>("select count(*) from EnterpriseWeChatDepartment where EnterpriseWeChatPermissionsId=@permissionsId and DeptNo=@deptNo",
                new { permissionsId, deptNo }) > 0;
        }
    }

    public partial class ShippingListQueryService
    {
        private readonly IFileOperator _fileOperator;

        public ShippingListQueryService(IFileOperator fileOperator)
        {
            _fileOperator = fileOperator;
        }

        /// <summary>
        /// A stored signature photo by its name, as base64.
        /// </summary>
        public PictureViewModel GetBillSignaturePhoto(string photoName)
        {
            if (string.IsNullOrWhiteSpace(photoName))
                throw new ArgumentException("图片名称不能为空");
            return new PictureViewModel { Name = photoName, Picture = Convert.ToBase64String(_fileOperator.ReadFileStream(photoName)) };
        }

        /// <summary>
        /// The ship papers of the shipping list's last link.
        /// </summary>
        public List<ShipPaperViewModel> GetShipPaperByShippingListId(int shippingListId)
        {
            return Query<ShipPaperViewModel>(@"select ShippingListId, ShipPaperNo, LinkTime from ShippingListShipPaper where ShippingListId=@shippingListId
                and LinkTime=(select max(LinkTime) from ShippingListShipPaper where ShippingListId=@shippingListId) order by Id", new { shippingListId });
        }

        public MemoryStream GetExcel(ShippingListByPageDto dto, List<ErpDistinguishingCode> codes)
        {
            var rows = Named(Query<ShippingListPageViewModel>(Filter + " order by s.CreateTime desc, s.Id desc", dto ?? new ShippingListByPageDto()));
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

    public class ReportStatisticsQueryService : QueryServiceBase, IReportStatisticsQueryService
    {
        public List<QuickReportOptionViewModel> QuickReport()
        {
            var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            var week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var month = new DateTime(today.Year, today.Month, 1);
            var year = new DateTime(today.Year, 1, 1);
            return new List<QuickReportOptionViewModel>
            {
                new QuickReportOptionViewModel { Name = "今日", StartTime = today, EndTime = today.AddDays(1).AddSeconds(-1) },
                new QuickReportOptionViewModel { Name = "本周", StartTime = week, EndTime = week.AddDays(7).AddSeconds(-1) },
                new QuickReportOptionViewModel { Name = "本月", StartTime = month, EndTime = month.AddMonths(1).AddSeconds(-1) },
                new QuickReportOptionViewModel { Name = "本年", StartTime = year, EndTime = year.AddYears(1).AddSeconds(-1) }
            };
        }

        /// <summary>
        /// Completed shipping lists whose net weight is off the ERP's net weight by more than 0.3%.
        /// </summary>
        public List<OverweightStatisticsViewModel> OverweightStatistics(QuickReportQueryDto dto)
        {
            dto = dto ?? new QuickReportQueryDto();
            return Query<OverweightStatisticsViewModel>(@"select s.Id ShippingListId, s.PlateNo, c.Name CompanyName, w.Name WeighbridgeName, s.ProductName,
                s.NetWeight, s.ErpNetWeight, abs(s.NetWeight-s.ErpNetWeight) DiffWeight, round(abs(s.NetWeight-s.ErpNetWeight)/s.NetWeight, 4) DiffRate,
                s.SecondWeighingTime WeighingTime
                from ShippingList s left join Company c on c.Id=s.CompanyId left join Weighbridge w on w.Id=s.WeighbridgeId
                where s.Status=3 and s.NetWeight>0 and s.ErpNetWeight>0 and abs(s.NetWeight-s.ErpNetWeight)/s.NetWeight>0.003
                and (@StartTime is null or s.SecondWeighingTime>=@StartTime) and (@EndTime is null or s.SecondWeighingTime<=@EndTime)
                and (@WeighbridgeId is null or s.WeighbridgeId=@WeighbridgeId) order by s.SecondWeighingTime desc, s.Id desc", dto);
        }

        /// <summary>
        /// Each ship paper linked in the range, with its shipping lists.
        /// </summary>
        public List<ShipPaperStatisticsViewModel> ShipPaperStatistics(QuickReportQueryDto dto)
        {
            dto = dto ?? new QuickReportQueryDto();
            return Query<ShipPaperStatisticsViewModel>(@"select p.ShipPaperNo, group_concat(distinct s.PlateNo) PlateNos, count(distinct s.Id) ShippingListCount,
                sum(s.NetWeight) TotalNetWeight, max(p.LinkTime) LastLinkTime
                from (select ShippingListId, ShipPaperNo, max(LinkTime) LinkTime from ShippingListShipPaper group by ShippingListId, ShipPaperNo) p
                join ShippingList s on s.Id=p.ShippingListId
                where (@StartTime is null or p.LinkTime>=@StartTime) and (@EndTime is null or p.LinkTime<=@EndTime)
                and (@WeighbridgeId is null or s.WeighbridgeId=@WeighbridgeId) group by p.ShipPaperNo order by LastLinkTime desc, p.ShipPaperNo", dto);
        }

        /// <summary>
        /// All weighbridges as a drop-down, after a "全部" entry when asked.
        /// </summary>
        internal static List<DropDownViewModel> WeighbridgeList(bool addAllOption)
        {
            var items = Query<DropDownViewModel>("select cast(Id as char) Id, Name from Weighbridge order by Id");
            if (addAllOption)
                items.Insert(0, new DropDownViewModel { Id = "", Name = "全部" });
            return items;
        }

        public MemoryStream GetShipPaperExcel(QuickReportQueryDto dto)
        {
            return ExcelHelper.Write(new[] { "发运单号", "车牌号", "派车单数", "净重合计", "最后关联时间" },
                ShipPaperStatistics(dto).Select(x => new object[] { x.ShipPaperNo, x.PlateNos, x.ShippingListCount, x.TotalNetWeight, x.LastLinkTime }));
        }
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement
{
    /// <summary>
    /// The weighbridge drop-down of the report pages, beside step 2's weighbridge queries.
    /// </summary>
    public static class WeighbridgeListExtensions
    {
        public static List<DropDownViewModel> GetAllWeighbridgeList(this IWeighbridgeManagementQueryService service, bool addAllOption)
        {
            return ReportStatisticsQueryService.WeighbridgeList(addAllOption);
        }
    }
}

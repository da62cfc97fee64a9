using System.Collections.Generic;
using System.IO;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.ReportStatistics;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface IEnterpriseWeChatQueryService
    {
        List<string> getDepNoById(int id);
        EnterpriseWeChatPaginationViewModel GetEnterpriseWeChatByPage(EnterpriseWeChatByPageDto dto, List<string> deptNos);
        bool IsEnterpriseWeChatDepartment(int permissionsId, string deptNo);
    }

    public partial interface IShippingListQueryService
    {
        PictureViewModel GetBillSignaturePhoto(string photoName);
        List<ShipPaperViewModel> GetShipPaperByShippingListId(int shippingListId);
        MemoryStream GetExcel(ShippingListByPageDto dto, List<ErpDistinguishingCode> codes);
    }

    public interface IReportStatisticsQueryService
    {
        List<QuickReportOptionViewModel> QuickReport();
        List<OverweightStatisticsViewModel> OverweightStatistics(QuickReportQueryDto dto);
        List<ShipPaperStatisticsViewModel> ShipPaperStatistics(QuickReportQueryDto dto);
        MemoryStream GetShipPaperExcel(QuickReportQueryDto dto);
    }
}

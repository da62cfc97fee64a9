/*
 * Contracts for WeChat-facing queries: enterprise WeChat authorization by code, WeChat user
 * lookup, enterprise WeChat departments, WeChat permissions and web account configuration with
 * Excel export and template download.
 */
using System.Collections.Generic;
using System.IO;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;

namespace NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWork
{
    public interface IWeixinWorkQueryService
    {
        /// <summary>
        /// Takes the code given by the WeChat authorization step.
        /// </summary>
        WeixinAuthViewModel GetWeixinAuthViewModel(string code);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement
{
    public interface IWeChatUserQueryService
    {
        WeChatUserPaginationViewModel GetWeChatUserByPage(WeChatUserByPageDto dto);
        WeChatUserViewModel GetWeChatUserById(int id);
        /// <summary>
        /// Searches users by one free-text input.
        /// </summary>
        IList<WeChatUserDropDownViewModel> QueryWeChatUser(string searchInput);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface IEnterpriseWeChatQueryService
    {
        /// <summary>
        /// Returns department numbers as strings for an integer id; these are the kind of list the
        /// page method below takes as deptNos.
        /// </summary>
        List<string> getDepNoById(int id);
        /// <summary>
        /// Paging takes a separate list of department numbers next to the DTO.
        /// </summary>
        EnterpriseWeChatPaginationViewModel GetEnterpriseWeChatByPage(EnterpriseWeChatByPageDto dto, List<string> deptNos);
        /// <summary>
        /// Answers whether the department number belongs to the given permissions id.
        /// </summary>
        bool IsEnterpriseWeChatDepartment(int permissionsId, string deptNo);
    }

    public interface IWeChatPermissionsQueryService
    {
        WeChatPaginationViewModel GetWeChatByPage(WeChatByPageDto dto);
        WeChatPermissionsViewModel GetWeChatById(int id);
    }

    public interface IWebAccountConfigQueryService
    {
        WebAccountConfigPaginationViewModel GetWebAccountConfigPagination(WebAccountConfigByPageDto dto);
        WebAccountConfigPageViewModel GetWebAccountConfigById(int id);
        MemoryStream GetExcel();
        MemoryStream GetTemplate();
    }
}

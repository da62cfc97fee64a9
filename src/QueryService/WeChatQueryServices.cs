/*
 * Answers read queries for the WeChat side with SQL run through QueryServiceBase helpers. It
 * covers WeChat users, their company permissions, web account settings with Excel export, the
 * enterprise WeChat sign-in lookup and department checks. Every filter has the form "@X is null or
 * ...", so a null parameter drops that condition. Paged methods replace a null dto with an empty
 * one, so all filters are null and every row matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NordeFen.UnattendedWeighing.Logic.Interface.Weixin;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWork;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class WeChatUserQueryService : QueryServiceBase, IWeChatUserQueryService
    {
        private const string Select = "select * from WeChatUser";
        internal const string NameAndPhone = @" where (@Name is null or Name like concat('%',@Name,'%'))
                and (@PhoneNumber is null or PhoneNumber like concat('%',@PhoneNumber,'%'))";

        public WeChatUserPaginationViewModel GetWeChatUserByPage(WeChatUserByPageDto dto)
        {
            dto = dto ?? new WeChatUserByPageDto();
            // UserType and IsInBlackList filter only when set. The same dto goes in both as the
            // SQL parameters and as the paging input.
            return Page<WeChatUserPaginationViewModel, WeChatUserViewModel>(Select + NameAndPhone + @"
                and (@UserType is null or UserType=@UserType)
                and (@IsInBlackList is null or IsInBlackList=@IsInBlackList)", dto, dto, "CreateTime desc");
        }

        public WeChatUserViewModel GetWeChatUserById(int id)
            => QueryFirst<WeChatUserViewModel>(Select + " where Id=@id", new { id });

        public IList<WeChatUserDropDownViewModel> QueryWeChatUser(string searchInput)
            => Query<WeChatUserDropDownViewModel>(@"select Id, Name, PhoneNumber from WeChatUser
                where @searchInput is null or Name like concat('%',@searchInput,'%') or PhoneNumber like concat('%',@searchInput,'%')
                order by Name limit 50", new { searchInput });
    }

    public class WeChatPermissionsQueryService : QueryServiceBase, IWeChatPermissionsQueryService
    {
        /// <summary>
        /// CompanyNames is a correlated subquery run for each user, joining WeChatPermission to
        /// Company. group_concat orders the names alphabetically and yields null when the user has
        /// no permission rows. Name and PhoneNumber in NameAndPhone stay unqualified and resolve to
        /// WeChatUser u.
        /// </summary>
        private const string Select = @"select u.Id, u.Name, u.PhoneNumber, u.UserType,
            (select group_concat(c.Name order by c.Name) from WeChatPermission p join Company c on c.Id=p.CompanyId where p.WeChatUserId=u.Id) CompanyNames
            from WeChatUser u";

        public WeChatPaginationViewModel GetWeChatByPage(WeChatByPageDto dto)
        {
            dto = dto ?? new WeChatByPageDto();
            return Page<WeChatPaginationViewModel, WeChatViewModel>(Select + WeChatUserQueryService.NameAndPhone, dto, dto, "Id desc");
        }

        public WeChatPermissionsViewModel GetWeChatById(int id)
        {
            // The null check skips the second query when no user has this id.
            var user = QueryFirst<WeChatPermissionsViewModel>(Select + " where u.Id=@id", new { id });
            if (user != null)
                user.CompanyIds = Query<int>("select CompanyId from WeChatPermission where WeChatUserId=@id order by CompanyId", new { id });
            return user;
        }
    }

    public class WebAccountConfigQueryService : QueryServiceBase, IWebAccountConfigQueryService
    {
        private const string Select = "select * from WebAccountConfig";
        /// <summary>
        /// These five headers line up, in order, with Account, Name, PhoneNumber, CompanyName and
        /// Remark in the rows of GetExcel. GetTemplate uses them alone.
        /// </summary>
        private static readonly string[] Headers = { "账号", "姓名", "手机号", "单位名称", "备注" };

        public WebAccountConfigPaginationViewModel GetWebAccountConfigPagination(WebAccountConfigByPageDto dto)
        {
            dto = dto ?? new WebAccountConfigByPageDto();
            return Page<WebAccountConfigPaginationViewModel, WebAccountConfigPageViewModel>(Select + @"
                where (@Account is null or Account like concat('%',@Account,'%'))
                and (@Name is null or Name like concat('%',@Name,'%'))
                and (@CompanyName is null or CompanyName like concat('%',@CompanyName,'%'))", dto, dto, "CreateTime desc");
        }

        public WebAccountConfigPageViewModel GetWebAccountConfigById(int id)
            => QueryFirst<WebAccountConfigPageViewModel>(Select + " where Id=@id", new { id });

        /// <summary>
        /// Adds a sixth header for CreateTime so that each row's six values match the header count.
        /// Rows are read sorted by Account.
        /// </summary>
        public MemoryStream GetExcel()
            => ExcelHelper.Write(Headers.Concat(new[] { "创建时间" }).ToArray(), Query<WebAccountConfigPageViewModel>(Select + " order by Account")
                .Select(a => new object[] { a.Account, a.Name, a.PhoneNumber, a.CompanyName, a.Remark, a.CreateTime }));

        public MemoryStream GetTemplate()
            => ExcelHelper.Write(Headers);
    }

    /// <summary>An enterprise WeChat code: the user id enterprise WeChat gives for it, and the WeChat user bound to it.</summary>
    public class WeixinWorkQueryService : QueryServiceBase, IWeixinWorkQueryService
    {
        private readonly IWeixinWorkServer _server;

        public WeixinWorkQueryService(IWeixinWorkServer server)
        {
            _server = server;
        }

        public WeixinAuthViewModel GetWeixinAuthViewModel(string code)
        {
            // The injected server turns the code into a work user id before any database lookup.
            var workUserId = _server.GetUserId(code);
            // With no WeChatUser row for that id, the fallback carries only WorkUserId, which
            // leaves IsRegisted false and WeChatUserId null.
            return QueryFirst<WeixinAuthViewModel>(@"select WorkUserId, true IsRegisted, Id WeChatUserId, Name, PhoneNumber, UserType, IsInBlackList
                from WeChatUser where WorkUserId=@workUserId", new { workUserId })
                ?? new WeixinAuthViewModel { WorkUserId = workUserId };
        }
    }

    public class EnterpriseWeChatQueryService : QueryServiceBase, IEnterpriseWeChatQueryService
    {
        /// <summary>
        /// Collects the DeptNo of every department under any permissions row of this enterprise
        /// WeChat id, in DeptNo order.
        /// </summary>
        public List<string> getDepNoById(int id) => Query<string>(@"select d.DeptNo from EnterpriseWeChatDepartment d
            join EnterpriseWeChatPermissions p on p.Id=d.EnterpriseWeChatPermissionsId where p.EnterpriseWeChatId=@id order by d.DeptNo", new { id });

        /// <summary>
        /// A page of users by name; with a company name, only those in the departments it found.
        /// </summary>
        public EnterpriseWeChatPaginationViewModel GetEnterpriseWeChatByPage(EnterpriseWeChatByPageDto dto, List<string> deptNos) =>
            Page<EnterpriseWeChatPaginationViewModel, EnterpriseWeChatViewModel>(@"select * from EnterpriseWeChat where (@Name is null or Name like concat('%',@Name,'%'))
                and (@CompanyName is null or @CompanyName='' or DeptNo in @deptNos)", new { dto?.Name, dto?.CompanyName, deptNos }, dto, "CreateTime desc");

        /// <summary>
        /// True when at least one department row pairs this permissions id with this DeptNo.
        /// </summary>
        public bool IsEnterpriseWeChatDepartment(int permissionsId, string deptNo) => QueryFirst<int>(
            "select count(*) from EnterpriseWeChatDepartment where EnterpriseWeChatPermissionsId=@permissionsId and DeptNo=@deptNo", new { permissionsId, deptNo }) > 0;
    }
}

/*
 * Manages WeChat permission records. Updates go to the permissions logic service, while paged and
 * single-record reads go to the matching query service. Each call runs through the base
 * controller's Execute wrapper and returns the service result unchanged.
 */
namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    using System.Web.Http;
    using JALNOVO.Common.Web;
    using NordeFen.UnattendedWeighing.Logic.Command;
    using NordeFen.UnattendedWeighing.Logic.Interface;
    using NordeFen.UnattendedWeighing.QueryService.Interface;
    using NordeFen.UnattendedWeighing.QueryService.DTO;

    public class WeChatPermissionsController : BaseApiController
    {
        private readonly IWeChatPermissionsLogic _weChatLogic;
        private readonly IWeChatPermissionsQueryService _weChatQueryService;
        public WeChatPermissionsController(IWeChatPermissionsLogic weChatLogic, IWeChatPermissionsQueryService weChatQueryService)
        {
            _weChatLogic = weChatLogic;
            _weChatQueryService = weChatQueryService;
        }

        ///  <summary>
        ///  修改权限
        ///  </summary>
        ///  <param name="command"></param>
        [Route("api/weChats/")]
        [HttpPut]
        public void UpdateWeChat(UpdateWeChatCommand command)
        {
            // UpdateWeChat has no FromBody attribute, but Web API binds a complex parameter type
            // such as this command from the body by default.
            Execute(() => { _weChatLogic.Update(command); });
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("api/weChats/pagination")]
        [HttpPost]
        public QueryService.ViewModel.WeChatPaginationViewModel GetWeChatByPage([FromBody] WeChatByPageDto command)
        {
            // The paged query takes its filter and page settings from the JSON body of a POST.
            return Execute(() => _weChatQueryService.GetWeChatByPage(command));
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        [Route("api/weChats/{id}")]
        [HttpGet]
        public QueryService.ViewModel.WeChatPermissionsViewModel GetWeChatById(int id)
        {
            // The route's id segment binds to the int parameter and is passed to the single-record
            // query.
            return Execute(() => _weChatQueryService.GetWeChatById(id));
        }
    }
}

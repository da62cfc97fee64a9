/*
 * Exposes one POST endpoint, api/Weixin/work/authorization, that passes a code string to the
 * WeixinWork query service and returns its auth view model. It derives from
 * BaseWeixinWorkApiController rather than BaseApiController.
 */
namespace NordeFen.UnattendedWeighing.Web.API.Controllers.Weixin.WeixinWork
{
    using JALNOVO.Common.Web;
    using NordeFen.UnattendedWeighing.Logic.Interface;
    using NordeFen.UnattendedWeighing.QueryService.Interface;
    using System.Web.Http;
    using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
    using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin;
    using NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWork;

    [RoutePrefix("api/Weixin/work")]
    public class WeixinWorkController : BaseWeixinWorkApiController
    {
        private readonly IWeixinWorkQueryService _WeixinWorkQueryService;

        public WeixinWorkController(IWeixinWorkQueryService WeixinWorkQueryService)
        {
            _WeixinWorkQueryService = WeixinWorkQueryService;
        }

        [HttpPost]
        [Route("authorization")]
        public WeixinAuthViewModel GetWeixinAuthViewModel(string code)
        {
            // Unlike most controllers here, the result is returned directly without an Execute
            // wrapper; code is bound from the query string.
            return _WeixinWorkQueryService.GetWeixinAuthViewModel(code);
        }
    }
}

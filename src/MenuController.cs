/*
 * Returns the menu entries built by the function query service.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class MenuController : BaseApiController
    {
        private readonly IFunctionQueryService _functionQueryService;

        public MenuController(IFunctionQueryService functionQueryService)
        {
            _functionQueryService = functionQueryService;
        }

        [Route("api/menus/")]
        [HttpGet]
        public List<MenuViewModel> GetMenus()
        {
            // No login name is passed in, so the query service itself decides whose functions make
            // up the menu.
            return Execute(() => _functionQueryService.GetFunctionsByLoginName());
        }
    }
}

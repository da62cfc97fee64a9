/*
 * Exposes a paged query of shipping lists for owner changes. Both the shipping list logic and the
 * query service are injected, but only the query service is called.
 */
using NordeFen.UnattendedWeighing.QueryService.Interface;
using System.Web.Http;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class OwnerQueryController : BaseApiController
    {
        private readonly IShippingListLogic _shippingListLogic;
        private readonly IShippingListQueryService _shippingListQueryService;

        public OwnerQueryController(IShippingListLogic shippingListLogic, IShippingListQueryService shippingListQueryService)
        {
            _shippingListLogic = shippingListLogic;
            _shippingListQueryService = shippingListQueryService;
        }

        /// <summary>
        /// 货主变更查询
        /// </summary>
        /// <returns></returns>
        [Route("api/owner/pagination")]
        [HttpPost]
        public ShippingListPaginationViewModel GetShippingListByPage([FromBody] ShippingListByPageDto command)
        {
            // The paging DTO binds from the body, and the paged view model the query service
            // builds is returned as is.
            return Execute(() => _shippingListQueryService.GetShippingListByPage(command));
        }
    }
}

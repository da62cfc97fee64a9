/*
 * Offers one paged query over operation logs, routed under the api/operationLog prefix.
 */
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// The prefix is joined to each action's route, so QueryLogByPage answers POST
    /// api/operationLog/queryLogByPage.
    /// </summary>
    [RoutePrefix("api/operationLog")]
    public class OperationLogController : BaseApiController
    {
        private readonly IOperationLogQueryService _operationLogQueryService;

        public OperationLogController(IOperationLogQueryService operationLogQueryService)
        {
            _operationLogQueryService = operationLogQueryService;
        }

        /// <summary>
        /// 分页查询事件总线日志
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns></returns>
        [HttpPost]
        [Route("queryLogByPage")]
        public OperationLogPaginationViewModel QueryLogByPage(OperationLogByPageDto queryParams)
        {
            // The queryParams argument has no attribute, but because it is a complex type Web API
            // binds it from the request body.
            return Execute(() => _operationLogQueryService.QueryLogByPage(queryParams));
        }

    }
}

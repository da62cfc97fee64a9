/*
 * Serves paged log queries and the list of log level names, both read through the log query
 * service.
 */
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Collections.Generic;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class LogController : BaseApiController
    {
        private readonly ILogQueryService _logQueryService;

        public LogController(ILogQueryService logQueryService)
        {
            _logQueryService = logQueryService;
        }

        [Route("api/logs/pagination")]
        [HttpPost]
        public LogPaginationViewModel GetLogs([FromBody]LogByPageDto command)
        {
            // The filter and paging values arrive as a body DTO and are passed unchanged to the
            // query service.
            return Execute(() => _logQueryService.GetLogByPage(command));
        }

        [Route("api/logs/level")]
        [HttpGet]
        public List<string> GetAllLogLevels()
        {
            // The level names come back as plain strings, and the service decides which ones
            // appear.
            return Execute(() => _logQueryService.GetAllLogLevels());
        }
    }
}

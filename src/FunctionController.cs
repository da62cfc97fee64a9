/*
 * Provides add, update, delete and read endpoints for functions. Writes go to the function logic
 * and reads go to the function query service, each wrapped in the inherited Execute helper.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class FunctionController : BaseApiController
    {
        private readonly IFunctionLogic _functionLogic;
        private readonly IFunctionQueryService _functionQueryService;

        public FunctionController(IFunctionLogic functionLogic, IFunctionQueryService functionQueryService)
        {
            _functionLogic = functionLogic;
            _functionQueryService = functionQueryService;
        }

        /// <summary>
        /// POST and PUT share the api/functions/ route and are told apart only by verb. The
        /// command, being a complex type, binds from the body by default.
        /// </summary>
        [Route("api/functions/")]
        [HttpPost]
        public void AddFunction(AddFunctionCommand command)
        {
            Execute(() =>
            {
                _functionLogic.Add(command);
            });
        }

        [Route("api/functions/")]
        [HttpPut]
        public void UpdateFunction(UpdateFunctionCommand command)
        {
            Execute(() =>
            {
                _functionLogic.Update(command);
            });
        }

        /// <summary>
        /// DELETE and the GET below share this template, so the verb chooses the action. The
        /// functionId is kept as a string and passed on unparsed.
        /// </summary>
        [Route("api/functions/{functionId}")]
        [HttpDelete]
        public void DeleteFunction(string functionId)
        {
            Execute(() =>
            {
                _functionLogic.Delete(functionId);
            });
        }

        /// <summary>
        /// POST lets the paging filter DTO travel in the request body, and the literal pagination
        /// segment keeps this route distinct from {functionId}.
        /// </summary>
        [Route("api/functions/pagination")]
        [HttpPost]
        public FunctionPaginationViewModel GetFunctions([FromBody]FunctionByPageDto command)
        {
            return Execute(() => _functionQueryService.GetFunctionByPage(command));
        }

        [Route("api/functions/{functionId}")]
        [HttpGet]
        public FunctionViewModel GetViewModel(string functionId)
        {
            return Execute(() => _functionQueryService.GetFunctionById(functionId));
        }
    }
}

/*
 * Reads and saves the system parameters over HTTP: saving passes the posted command to the logic
 * service, and reading asks the query service, both through Execute. Neither action takes an id,
 * so the API treats the parameters as a single set rather than a list of records.
 */
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.ParameterSettingManagement
{
    /// <summary>
    ///     系统参数类
    /// </summary>
    [RoutePrefix("api/systemParameters")]
    public class SystemParametersController : BaseApiController
    {
        private readonly ISystemParametersLogic _systemParametersLogic;
        private readonly ISystemParametersQueryService _systemParametersQueryService;

        public SystemParametersController(ISystemParametersLogic systemParametersLogic,
            ISystemParametersQueryService systemParametersQueryService)
        {
            _systemParametersLogic = systemParametersLogic;
            _systemParametersQueryService = systemParametersQueryService;
        }

        /// <summary>
        ///     保存系统参数
        /// </summary>
        /// <param name="command"></param>
        [Route("saveSystemParameters")]
        [HttpPost]
        public void SaveSystemParameters([FromBody] SystemParametersCommand command)
        {
            // The whole SystemParametersCommand is posted in one save. The read action returns a
            // SystemParametersViewModel, which is a separate type from the command that is saved.
            Execute(() => _systemParametersLogic.SaveSystemParameters(command));
        }

        /// <summary>
        ///     获取系统参数
        /// </summary>
        /// <returns></returns>
        [Route("getSystemParameters")]
        [HttpGet]
        public SystemParametersViewModel GetSystemParameters()
        {
            // This is a GET with no parameters; it returns whatever the query service reports as
            // the current parameter set.
            return Execute(() => _systemParametersQueryService.GetSystemParameters());
        }
    }
}

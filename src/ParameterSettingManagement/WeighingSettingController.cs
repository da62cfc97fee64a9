/*
 * Configures weighbridges over HTTP: saving a weighing setting, listing weighbridge types with
 * their settings, fetching the setting for one type, and listing all weighbridges for selection.
 * Settings are saved through the weighing setting logic and read back through the weighing setting
 * query service, keyed by the WeighbridgeType enum. The weighbridge list comes from a separate
 * weighbridge management query service. Each call runs through Execute.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.ParameterSettingManagement
{
    /// <summary>
    ///     地磅设置
    /// </summary>
    [RoutePrefix("api/weighingSetting")]
    public class WeighingSettingController : BaseApiController
    {
        private readonly IWeighbridgeManagementQueryService _weighbridgeManagementQueryService;
        private readonly IWeighingSettingLogic _weighingSettingLogic;
        private readonly IWeighingSettingQueryService _weighingSettingQueryService;

        public WeighingSettingController(IWeighingSettingLogic weighingSettingLogic,
            IWeighingSettingQueryService weighingSettingQueryService,
            IWeighbridgeManagementQueryService weighbridgeManagementQueryService)
        {
            _weighingSettingLogic = weighingSettingLogic;
            _weighingSettingQueryService = weighingSettingQueryService;
            _weighbridgeManagementQueryService = weighbridgeManagementQueryService;
        }

        /// <summary>
        ///     设置地磅
        /// </summary>
        /// <param name="command"></param>
        [Route("setting")]
        [HttpPost]
        public void SettingWeighing(WeighingSettingCommand command)
        {
            // There is no [FromBody] here, but Web API binds the complex WeighingSettingCommand
            // from the request body by default.
            Execute(() => _weighingSettingLogic.SettingWeighing(command));
        }

        /// <summary>
        ///     获取地磅设置页地磅类型及类型列表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Route("getAllWeighbridgeTypeForSetting")]
        [HttpGet]
        public IList<WeighingSettingPageViewModel> GetAllWeighbridgeTypeForSetting(WeighbridgeType? type = null)
        {
            // If the query string leaves out type, the parameter defaults to null and is passed on
            // as null; how null affects the result is up to the query service.
            return Execute(() => _weighingSettingQueryService.GetAllWeighbridgeTypeForSetting(type));
        }

        /// <summary>
        ///     根据地磅类型获得对应地磅的设置
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Route("getWeighbridgeSettingByType/{type}")]
        [HttpGet]
        public WeighingSettingViewModel GetWeighbridgeSettingByType(WeighbridgeType type)
        {
            // Web API converts the route segment to WeighbridgeType and accepts either a member
            // name or its numeric value.
            return Execute(() => _weighingSettingQueryService.GetWeighbridgeSettingByType(type));
        }

        /// <summary>
        ///     查询所有地磅
        /// </summary>
        /// <returns></returns>
        [Route("queryAllWeighbridge")]
        [HttpGet]
        public IList<WeighbridgeForSelectViewModel> QueryAllWeighbridge()
        {
            // The weighbridge list comes from the weighbridge management query service, not from
            // the weighing setting services used by the other actions.
            return Execute(() => _weighbridgeManagementQueryService.QueryAllWeighbridge());
        }
    }
}

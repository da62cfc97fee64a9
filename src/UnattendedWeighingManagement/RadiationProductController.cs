/*
 * Serves radiation source records under api/radiationProduct. Adding and removing go to the
 * radiation product logic service, and paged listing goes to the query service, with each call run
 * inside the inherited Execute helper.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;
using System.Web.Http;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// 放射源管理控制器
    /// </summary>
    [RoutePrefix("api/radiationProduct")]
    public class RadiationProductController : BaseApiController
    {
        /// <summary>
        /// Used only by the paged query action.
        /// </summary>
        private readonly IRadiationProductQueryService _radiationProductQueryService;
        /// <summary>
        /// Used by the add and remove actions.
        /// </summary>
        private readonly IRadiationProductLogic _radiationProductLogic;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="radiationProductQueryService">放射源查询</param>
        /// <param name="radiationProductLogic">放射源业务逻辑</param>
        public RadiationProductController(IRadiationProductQueryService radiationProductQueryService,
            IRadiationProductLogic radiationProductLogic)
        {
            _radiationProductQueryService = radiationProductQueryService;
            _radiationProductLogic = radiationProductLogic;
        }

        /// <summary>
        /// 新增放射源接口
        /// </summary>
        [HttpPost]
        [Route("addRadiationProduct")]
        public void AddRadiationProduct([FromBody]RadiationProductCommand command)
        {
            // The command is read from the JSON body, and the action returns no value to the
            // caller.
            Execute(() => _radiationProductLogic.AddRadiationProduct(command));
        }

        /// <summary>
        /// 删除放射源接口
        /// </summary>
        [HttpPost]
        [Route("removeRadiationProduct/{id}")]
        public void RemoveRadiationProduct(int id)
        {
            // The id is taken from the route segment, and removal is a POST rather than a DELETE.
            Execute(() => _radiationProductLogic.RemoveRadiationProduct(id));
        }

        /// <summary>
        /// 查询放射源分页接口
        /// </summary>
        [HttpPost]
        [Route("getByPage")]
        public RadiationProductPaginationViewModel GetByPage([FromBody]RadiationProductDto paramsDto)
        {
            // Paging is a POST so the filter DTO can travel in the body. The DTO is forwarded as
            // received, with no defaults filled in here.
            return Execute(() => _radiationProductQueryService.GetByPage(paramsDto));
        }
    }
}

/*
 * Maintains weighbridges and the equipment attached to them under api/weighbridgeManagement. Adds,
 * updates and deletes of both kinds go to the weighbridge management logic service, and reads go
 * to the query service. The paged listing is the only action that alters its input: it fills in
 * page number, page size and sort property defaults on the request DTO before the query service
 * sees it.
 */
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using log4net;
using Microsoft.Ajax.Utilities;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// 称重管理控制器
    /// </summary>
    [RoutePrefix("api/weighbridgeManagement")]
    public class WeighbridgeManagementController : BaseApiController
    {
        private readonly IWeighbridgeManagementLogic _weighbridgeManagementLogic;
        private readonly IWeighbridgeManagementQueryService _weighbridgeManagementQueryService;

        public WeighbridgeManagementController(
            IWeighbridgeManagementLogic weighbridgeManagementLogic,
            IWeighbridgeManagementQueryService weighbridgeManagementQueryService
        )
        {
            _weighbridgeManagementLogic = weighbridgeManagementLogic;
            _weighbridgeManagementQueryService = weighbridgeManagementQueryService;
        }

        #region 称重管理维护

        /// <summary>
        /// 新增地磅管理
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("add"), HttpPost]
        public int Add([FromBody] AddWeighbridgeCommand command)
        {
            // Returns the int produced by the logic's Add.
            return Execute(() => _weighbridgeManagementLogic.Add(command));
        }

        /// <summary>
        /// 修改地磅管理
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("update"), HttpPost]
        public void Update(UpdateWeighbridgeCommand command)
        {
            // Has no FromBody, but as a complex type the command is still read from the body.
            Execute(() => _weighbridgeManagementLogic.Update(command));
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">地磅管理Id</param>
        /// <returns></returns>
        [Route("delete/{id}"), HttpPost]
        public void DeleteById(int id)
        {
            Execute(() => _weighbridgeManagementLogic.DeleteById(id));
        }

        /// <summary>
        /// 分页查询地磅管理
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("getWeighbridgeByPage"), HttpPost]
        public PagedCollection<WeighbridgePageViewModel> GetWeighbridgeByPage([FromBody] WeighbridgeByPageDto command)
        {
            // Normalizes paging before the query. For example, {PageNumber: 0, PerPageResults: 0,
            // OrderProperty: ""} reaches the query service as page 1, 10 per page, ordered by Id.
            // Any page number below 1, including negatives, becomes 1. The DTO is dereferenced
            // here, outside Execute, so the body must be present.
            if (command.PageNumber < 1)
                command.PageNumber = 1;

            // Only exactly zero is replaced; any other value passes through unchanged.
            if (command.PerPageResults == 0)
                command.PerPageResults = 10;

            // IsNullOrWhiteSpace is the string extension from Microsoft.Ajax.Utilities, so null,
            // empty and whitespace-only values all fall back to the Id property.
            if (command.OrderProperty.IsNullOrWhiteSpace())
                command.OrderProperty = "Id";

            return Execute(() => _weighbridgeManagementQueryService.GetWeighbridgeByPage(command));
        }

        /// <summary>
        /// 根据Id查询地磅管理
        /// </summary>
        /// <param name="id">称重管理Id</param>
        /// <returns></returns>
        [Route("getWeighbridgeById/{id}"), HttpGet]
        public WeighbridgeViewModel GetWeighbridgeById(int id)
        {
            // Single weighbridge by route id.
            return Execute(() => _weighbridgeManagementQueryService.GetWeighbridgeById(id));
        }

        #endregion

        #region 地磅设备维护

        /// <summary>
        /// 新增地磅设备
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("addEquipment"), HttpPost]
        public int AddEquipment([FromBody] AddWeighbridgeEquipmentCommand command)
        {
            // Returns the int produced by the logic's AddEquipment.
            return Execute(() => _weighbridgeManagementLogic.AddEquipment(command));
        }

        /// <summary>
        /// 修改地磅设备
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("updateEquipment"), HttpPost]
        public void UpdateEquipment([FromBody] UpdateWeighbridgeEquipmentCommand command)
        {
            Execute(() => _weighbridgeManagementLogic.UpdateEquipment(command));
        }

        /// <summary>
        /// 删除地磅设备
        /// </summary>
        /// <param name="id">地磅设备Id</param>
        /// <returns></returns>
        [Route("deleteEquipment/{id}"), HttpPost]
        public void DeleteEquipmentById(int id)
        {
            // Deletes one equipment record by route id, as a POST.
            Execute(() => _weighbridgeManagementLogic.DeleteEquipmentById(id));
        }

        /// <summary>
        /// 根据称重管理Id查询地磅设备
        /// </summary>
        /// <param name="weighbridgeId">称重管理Id</param>
        /// <returns></returns>
        [Route("getEquipmentByWeighbridgeId/{weighbridgeId}"), HttpGet]
        public IList<WeighbridgeEquipmentPageViewModel> GetEquipmentByWeighbridgeId(int weighbridgeId)
        {
            // Goes to the query service without Execute, as does GetEquipmentById below. Any
            // exception from either propagates straight out of the action.
            return _weighbridgeManagementQueryService.GetEquipmentByWeighbridgeId(weighbridgeId);
        }

        /// <summary>
        /// 根据Id查询地磅设备
        /// </summary>
        /// <param name="id">地磅设备Id</param>
        /// <returns></returns>
        [Route("getEquipmentById/{id}"), HttpGet]
        public WeighbridgeEquipmentPageViewModel GetEquipmentById(int id)
        {
            return _weighbridgeManagementQueryService.GetEquipmentById(id);
        }

        #endregion
    }
}

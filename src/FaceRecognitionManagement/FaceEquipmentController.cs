/*
 * Serves face-recognition equipment endpoints under api/faceEquipment. Add, update and delete
 * commands go to the equipment logic. Paged and single lookups go to the equipment query service,
 * and the lane dropdown goes to the lane management query service. Each action wraps its one call
 * in the inherited Execute helper, and the read actions return that helper's result as the
 * response.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.FaceRecognitionManagement
{
    [RoutePrefix("api/faceEquipment")]
    public class FaceEquipmentController : BaseApiController
    {
        private readonly IFaceEquipmentLogic _faceEquipmentLogic;
        private readonly IFaceEquipmentQueryService _faceEquipmentQueryService;
        private readonly ILaneManagementQueryService _laneManagementQueryService;
        /// <summary>
        /// The lane query service is used only by GetLaneDropDown.
        /// </summary>
        public FaceEquipmentController(IFaceEquipmentLogic faceEquipmentLogic, IFaceEquipmentQueryService faceEquipmentQueryService, ILaneManagementQueryService laneManagementQueryService)
        {
            _faceEquipmentLogic = faceEquipmentLogic;
            _faceEquipmentQueryService = faceEquipmentQueryService;
            _laneManagementQueryService = laneManagementQueryService;
        }

        /// <summary>
        /// 添加人脸设备
        /// </summary>
        /// <param name="command">添加人脸设备</param>
        [Route("add")]
        [HttpPost]
        public void Add([FromBody] AddFaceEquipmentCommand command)
        {
            // Returns no body. The add command is bound from the JSON request body.
            Execute(() => _faceEquipmentLogic.Add(command));
        }
        /// <summary>
        /// 更新人脸设备
        /// </summary>
        /// <param name="command">更新人脸设备</param>
        [Route("update")]
        [HttpPost]
        public void Update([FromBody] UpdateFaceEquipmentCommand command)
        {
            // Update has the same POST-with-body shape as add and takes an
            // UpdateFaceEquipmentCommand.
            Execute(() => _faceEquipmentLogic.Update(command));
        }
        /// <summary>
        /// 删除人脸设备
        /// </summary>
        /// <param name="command">删除人脸设备</param>
        [Route("delete")]
        [HttpPost]
        public void Delete([FromBody] DeleteFaceEquipmentCommand command)
        {
            // Deletion is a POST that carries a command body, not an HTTP DELETE, so clients must
            // send the command as JSON.
            Execute(() => _faceEquipmentLogic.Delete(command));
        }
        /// <summary>
        /// 分页条件查询人脸设备
        /// </summary>
        /// <returns></returns>
        [Route("getEquipmentByPage")]
        [HttpPost]
        public EquipmentPaginationViewModel GetEquipmentByPage([FromBody] FaceEquipmentDto paramsDto)
        {
            // Filter and paging values arrive in the POST body rather than in the query string.
            return Execute(() => _faceEquipmentQueryService.GetEquipmentByPage(paramsDto));
        }
        /// <summary>
        /// 根据人脸设备id查询数据详
        /// </summary>
        /// <param name="id">人脸设备id</param>
        /// <returns></returns>
        [Route("getById/{id}")]
        [HttpGet]
        public EquipmentViewModel GetById(int id)
        {
            // The id is bound as an integer from the URL segment, so getById/7 passes 7.
            return Execute(() => _faceEquipmentQueryService.GetById(id));
        }
        /// <summary>
        /// 查询车道下拉列表
        /// </summary>
        /// <returns></returns>
        [Route("getLaneDropDown")]
        [HttpGet]
        public IList<LaneDropDownViewModel> GetLaneDropDown()
        {
            // Takes no parameters, so the request passes no filter to the lane query.
            return Execute(() => _laneManagementQueryService.GetLaneDropDown());
        }
    }
}

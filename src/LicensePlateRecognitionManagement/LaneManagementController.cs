/*
 * Serves lane administration over HTTP. It covers lane create, update, delete and paging; adding,
 * editing, listing and removing the equipment attached to a lane; and binding or unbinding face
 * recognition devices. Lane and lane equipment operations go to the lane management logic and
 * query services, while binding, unbinding and the single face device lookup go to the face
 * equipment services. The drop-down of face related devices comes from the lane query service
 * instead. Several read actions are declared POST with the id in the URL, so clients must use each
 * verb exactly as declared.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;
using EquipmentViewModel = NordeFen.UnattendedWeighing.QueryService.ViewModel.EquipmentViewModel;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.LicensePlateRecognitionManagement
{
    /// <summary>
    ///     通道管理
    /// </summary>
    [RoutePrefix("api/laneManagement")]
    public class LaneManagementController : BaseApiController
    {
        /// <summary>
        /// Four injected services: the lane pair handles lanes and their equipment, and the face
        /// equipment pair handles device binding and single device lookup.
        /// </summary>
        private readonly IFaceEquipmentLogic _faceEquipmentLogic;
        private readonly IFaceEquipmentQueryService _faceEquipmentQueryService;
        private readonly ILaneManagementLogic _laneManagementLogic;
        private readonly ILaneManagementQueryService _laneManagementQueryService;

        public LaneManagementController(ILaneManagementLogic laneManagementLogic,
            ILaneManagementQueryService laneManagementQueryService,
            IFaceEquipmentQueryService faceEquipmentQueryService, IFaceEquipmentLogic faceEquipmentLogic)
        {
            _laneManagementLogic = laneManagementLogic;
            _laneManagementQueryService = laneManagementQueryService;
            _faceEquipmentQueryService = faceEquipmentQueryService;
            _faceEquipmentLogic = faceEquipmentLogic;
        }


        /// <summary>
        ///     新增
        /// </summary>
        /// <param name="command"></param>
        [Route("add")]
        [HttpPost]
        public void Add([FromBody] AddLaneCommand command)
        {
            Execute(() => _laneManagementLogic.Add(command));
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="command"></param>
        [Route("update")]
        [HttpPost]
        public void Update([FromBody] UpdateLaneCommand command)
        {
            Execute(() => _laneManagementLogic.Update(command));
        }

        /// <summary>
        ///     删除
        /// </summary>
        /// <param name="id"></param>
        [Route("delete/{id}")]
        [HttpPost]
        public void Delete(int id)
        {
            // The id here is a lane id, whereas deleteLaneEquipment/{id} takes a lane equipment
            // id; the two routes must not be confused.
            Execute(() => _laneManagementLogic.Delete(id));
        }

        /// <summary>
        ///     分页查询列表内容
        /// </summary>
        /// <param name="paramsDto"></param>
        [Route("getLaneByPage")]
        [HttpPost]
        public LanePaginationViewModel GetLaneByPage([FromBody] LaneByPageDto paramsDto)
        {
            return Execute(() => _laneManagementQueryService.GetLaneByPage(paramsDto));
        }


        /// <summary>
        ///     根据id查询通道
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("getLaneById/{id}")]
        [HttpPost]
        public LaneViewModel GetLaneById(int id)
        {
            // Although this action only reads, it is declared HttpPost, so a GET to
            // getLaneById/{id} will not match it.
            return Execute(() => _laneManagementQueryService.GetLaneById(id));
        }

        /// <summary>
        ///     新增通道设备
        /// </summary>
        /// <param name="command"></param>
        [Route("addLaneEquipment")]
        [HttpPost]
        public void AddLaneEquipment([FromBody] AddLaneEquipmentCommand command)
        {
            Execute(() => _laneManagementLogic.AddLaneEquipment(command));
        }

        /// <summary>
        ///     编辑通道设备
        /// </summary>
        /// <param name="command"></param>
        [Route("updateLaneEquipment")]
        [HttpPost]
        public void UpdateLaneEquipment([FromBody] UpdateLaneEquipmentCommand command)
        {
            Execute(() => _laneManagementLogic.UpdateLaneEquipment(command));
        }

        /// <summary>
        ///     删除通道设备
        /// </summary>
        /// <param name="id"></param>
        [Route("deleteLaneEquipment/{id}")]
        [HttpPost]
        public void DeleteLaneEquipment(int id)
        {
            // The id identifies one lane equipment row, the same id that getLaneEquipmentById/{id}
            // takes, not the lane that owns it.
            Execute(() => _laneManagementLogic.DeleteLaneEquipment(id));
        }


        /// <summary>
        ///     解除绑定人脸识别相关设备
        /// </summary>
        /// <param name="id"></param>
        [Route("unbindFaceEquipment/{id}")]
        [HttpPost]
        public void UnbindFaceEquipment(int id)
        {
            // Binding and unbinding sit under the lane routes but are carried out by the face
            // equipment logic, not the lane logic.
            Execute(() => _faceEquipmentLogic.UnbindFaceEquipment(id));
        }


        /// <summary>
        ///     绑定人脸识别相关设备
        /// </summary>
        /// <param name="command"></param>
        [Route("bindingFaceEquipment")]
        [HttpPost]
        public void LaneBindingFaceEquipment(BindingFaceEquipmentCommand command)
        {
            // There is no [FromBody] here, but Web API binds a complex type such as
            // BindingFaceEquipmentCommand from the request body by default, so this behaves like
            // the other posted commands.
            Execute(() => _faceEquipmentLogic.bindFaceEquipment(command));
        }


        /// <summary>
        ///     根据通道设备id获取对应数据
        /// </summary>
        /// <param name="id"></param>
        [Route("getLaneEquipmentById/{id}")]
        [HttpPost]
        public LaneEquipmentViewModel GetLaneEquipmentById(int id)
        {
            // This is a read that is declared POST, like getLaneById; the id is a lane equipment
            // id.
            return Execute(() => _laneManagementQueryService.GetLaneEquipmentById(id));
        }

        /// <summary>
        ///     根据通道id查询通道设备
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("getLaneEquipmentList/{id}")]
        [HttpPost]
        public IList<LaneEquipmentViewModel> GetLaneEquipmentList(int id)
        {
            // Here the id is a lane id, and the result is the list of equipment attached to that
            // lane; it is also declared POST.
            return Execute(() => _laneManagementQueryService.GetLaneEquipmentList(id));
        }

        /// <summary>
        ///     查询所有人名识别登录相关设备(包括人脸识别、考勤机、门识)
        /// </summary>
        /// <returns></returns>
        [Route("faceEquipmentList")]
        [HttpGet]
        public IList<DropDownViewModel> QueryFaceEquipmentDropDownList()
        {
            // The drop-down comes from the lane management query service, not the face equipment
            // query service, and returns DropDownViewModel items rather than full device records.
            return Execute(() => _laneManagementQueryService.QueryFaceEquipmentList());
        }

        /// <summary>
        ///     根据id查询人脸识别相关设备
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("getFaceEquipmentById/{id}")]
        [HttpGet]
        public EquipmentViewModel GetFaceEquipmentById(int id)
        {
            // The return type is pinned by the using alias to
            // QueryService.ViewModel.EquipmentViewModel, whatever else the imported namespaces
            // declare under that name. The lookup goes to the face equipment query service over
            // GET.
            return Execute(() => _faceEquipmentQueryService.GetById(id));
        }
    }
}

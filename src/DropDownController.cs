/*
 * Supplies option lists for drop-down boxes, with every action routed under the api/dropDown
 * prefix. The injected query service builds each list from one of two sources. An enum type goes
 * through GetListOfEnum<T>, and a named dictionary type goes through QueryDictionaryItem with a
 * key string such as "LaneType". The boolean passed to either call controls whether an "all"
 * option is added. Some actions fix that flag to false, and others take it from the last URL
 * segment. One action filters a dictionary result locally before returning it.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using WebGrease.Css.Extensions;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// 下拉框
    /// </summary>
    [RoutePrefix("api/dropDown")]
    public class DropDownController:BaseApiController
    {
        /// <summary>
        /// Every list in this controller comes from this one service.
        /// </summary>
        private readonly IDropDownQueryService _dropDownQueryService;

        public DropDownController(IDropDownQueryService dropDownQueryService)
        {
            _dropDownQueryService = dropDownQueryService;
        }


        /// <summary>
        /// 门类型
        /// </summary>
        /// <returns></returns>
        [Route("faceEquipmentType")]
        [HttpGet]
        public IList<DropDownViewModel> QueryFaceEquipmentTypeDropDownList()
        {
            // This is an enum-backed list with no "all" option, served at
            // api/dropDown/faceEquipmentType.
            return Execute(()=> _dropDownQueryService.GetListOfEnum<EquipmentType>(false));
        }

        /// <summary>
        /// 所属门
        /// </summary>
        /// <returns></returns>
        [Route("belongingGate")]
        [HttpGet]
        public IList<DropDownViewModel> QueryBelongingGateDropDownList()
        {
            // EntryGate is the dictionary type key passed to the query service. The filtered gate
            // list below uses the same key.
            return Execute(()=>_dropDownQueryService.QueryDictionaryItem("EntryGate",false));
        }

        /// <summary>
        /// 所属门(去掉WEB-R 、A门 值)
        /// </summary>
        /// <returns></returns>
        [Route("singleBelongingGate")]
        [HttpGet]
        public IList<DropDownViewModel> QuerySingleBelongingGateDropDownList()
        {
            return Execute(() =>
            {
                // Ids are compared as strings, so any item whose Id text is "5" or "6" is left
                // out.
                var exceptIds=new List<string>{ "5", "6" };
                // A new list collects the kept items, so the list returned by the service is not
                // modified and the original order is preserved.
                IList<DropDownViewModel> dropDownList=new List<DropDownViewModel>();
                var gateDropDownList = _dropDownQueryService.QueryDictionaryItem("EntryGate", false);
                // ForEach comes from the WebGrease.Css.Extensions import. For example, if gates
                // come back with Ids 1 to 6, the result holds Ids 1 to 4. An empty source gives an
                // empty list.
                gateDropDownList.ForEach(x =>
                {
                    if (!exceptIds.Contains(x.Id))
                        dropDownList.Add(x);
                });

                return dropDownList;
            });
        }

        /// <summary>
        /// 出入门
        /// </summary>
        /// <returns></returns>
        [Route("entranceAndExit")]
        [HttpGet]
        public IList<DropDownViewModel> QueryEntranceAndExitDropDownList()
        {
            // Every action whose route lacks an {addAllOption} segment passes false, so these
            // lists never offer the "all" entry.
            return Execute(()=>_dropDownQueryService.GetListOfEnum<EntranceAndExit>(false));
        }

        /// <summary>
        /// 车道类型
        /// </summary>
        /// <returns></returns>
        [Route("laneType")]
        [HttpGet]
        public IList<DropDownViewModel> QueryLaneTypeDropDownList()
        {
            // Lane type and lane direction are dictionary-backed, so their options follow the
            // dictionary data rather than the code.
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("LaneType", false));
        }

        /// <summary>
        /// 车道方向
        /// </summary>
        /// <returns></returns>
        [Route("laneDirection")]
        [HttpGet]
        public IList<DropDownViewModel> QueryLaneDirectionDropDownList()
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("LaneDirection", false));
        }

        /// <summary>
        /// 地磅位置
        /// </summary>
        /// <param name="addAllOption">是否添加"全部"选项</param>
        /// <returns></returns>
        [Route("weighbridgeLocation/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryWeighbridgeLocationDropDownList(bool addAllOption)
        {
            // From here on, most actions read addAllOption from the route. A request to
            // api/dropDown/weighbridgeLocation/true asks for the "all" option, and the same path
            // ending in false omits it.
            return Execute(()=>_dropDownQueryService.QueryDictionaryItem("WeighbridgeLocation",addAllOption));
        }

        /// <summary>
        /// 地磅类型
        /// </summary>
        /// <param name="addAllOption">是否添加"全部"选项</param>
        /// <returns></returns>
        [Route("weighEquipmentType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryWeighEquipmentTypeDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("WeighEquipmentType", addAllOption));
        }

        /// <summary>
        /// 车道设备类型
        /// </summary>
        /// <param name="addAllOption">是否添加"全部"选项</param>
        /// <returns></returns>
        [Route("laneEquipmentType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryLaneEquipmentTypeDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("LaneEquipmentType", addAllOption));
        }

        /// <summary>
        /// 微信用户类型
        /// </summary>
        /// <param name="addAllOption">是否添加"全部"选项</param>
        /// <returns></returns>
        [Route("weChatUserType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryWeChatUserTypeDropDownList(bool addAllOption)
        {
            // This list is enum-backed but still passes the route flag through, so enum lists can
            // also carry the "all" entry.
            return Execute(() => _dropDownQueryService.GetListOfEnum<WeChatUserType>(addAllOption));
        }

        /// <summary>
        /// 验证状态
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("verificationStatus/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryVerificationStatusDropDownList(bool addAllOption)
        {
            return Execute(()=>_dropDownQueryService.GetListOfEnum<VerificationStatus>(addAllOption));
        }

        /// <summary>
        /// 地磅识别类型
        /// </summary>
        /// <returns></returns>
        [Route("weighbridgeType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryWeighbridgeTypeDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.GetListOfEnum<WeighbridgeType>(addAllOption));
        }

        /// <summary>
        /// 地磅连接类型
        /// </summary>
        /// <returns></returns>
        [Route("connectionType")]
        [HttpGet]
        public IList<DropDownViewModel> QueryConnectionTypeDropDownList()
        {
            // This is the one action in the later group without the flag in its route, and it
            // always passes false.
            return Execute(() => _dropDownQueryService.GetListOfEnum<ConnectionType>(false));
        }

        /// <summary>
        /// 串口号
        /// </summary>
        /// <returns></returns>
        [Route("serialPort/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QuerySerialPortDropDownList(bool addAllOption)
        {
            // The serial settings (port, baud rate, data bits, checks) all come from dictionary
            // types, so the values offered change with dictionary entries rather than code.
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("SerialPort",addAllOption));
        }

        /// <summary>
        /// 波特率
        /// </summary>
        /// <returns></returns>
        [Route("baudRate/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryBaudRateDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("BaudRate", addAllOption));
        }

        /// <summary>
        /// 数据位
        /// </summary>
        /// <returns></returns>
        [Route("dataBit/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryDataBitDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("DataBit", addAllOption));
        }

        /// <summary>
        /// 校验
        /// </summary>
        /// <returns></returns>
        [Route("checks/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryChecksDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("Checks", addAllOption));
        }

        /// <summary>
        /// 下发人脸状态
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("faceSendStatus/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryFaceSendStatusDropDownList(bool addAllOption)
        {
            // Face-send status and review status follow the same enum pattern and take the flag
            // from the route.
            return Execute(() => _dropDownQueryService.GetListOfEnum<FaceSendStatus>(addAllOption));
        }

        /// <summary>
        /// 复核状态
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("reviewStatus/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryReviewStatusDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.GetListOfEnum<ReviewStatus>(addAllOption));
        }

        /// <summary>
        /// 车辆类型
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("entryType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryEntryTypeDropDownList(bool addAllOption)
        {
            // EntryType is dictionary-backed, while the neighbouring status and attendance lists
            // are enums. Moving a list from one source to the other means swapping
            // QueryDictionaryItem for GetListOfEnum<T>, or the reverse.
            return Execute(() => _dropDownQueryService.QueryDictionaryItem("EntryType", addAllOption));
        }

        /// <summary>
        /// 人员考勤类型
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("attendanceType/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryAttendanceTypeDropDownList(bool addAllOption)
        {
            return Execute(() => _dropDownQueryService.GetListOfEnum<AttendanceType>(addAllOption));
        }
        /// <summary>
        /// 操作类型
        /// </summary>
        /// <param name="addAllOption"></param>
        /// <returns></returns>
        [Route("dataSource/{addAllOption}")]
        [HttpGet]
        public IList<DropDownViewModel> QueryDataSourceDropDownList(bool addAllOption)
        {
            // A new enum list follows this shape: a route ending in {addAllOption}, HttpGet, and
            // GetListOfEnum<T> called with the new enum type.
            return Execute(() => _dropDownQueryService.GetListOfEnum<DataSource>(addAllOption));
        }
    }
}

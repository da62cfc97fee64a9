/*
 * Manages registered users under api/weChatUser. Paged and single reads go to the user query
 * service. Update, delete and blacklist changes go to the user logic. Every action runs its call
 * inside the inherited Execute helper, and the two reads return that helper's result.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.FaceRecognitionManagement
{
    [RoutePrefix("api/weChatUser")]
    public class WeChatUserWebController : BaseApiController
    {
        /// <summary>
        /// In this controller, reads use only the query service and writes use only the logic
        /// service.
        /// </summary>
        private readonly IWeChatUserQueryService _weChatUserQueryService;
        private readonly IWeChatUserLogic _weChatUserLogic;

        public WeChatUserWebController(
            IWeChatUserQueryService weChatUserQueryService,
            IWeChatUserLogic weChatUserLogic)
        {
            _weChatUserQueryService = weChatUserQueryService;
            _weChatUserLogic = weChatUserLogic;
        }
        /// <summary>
        /// 分页查询微信用户
        /// </summary>
        /// <param name="paramsDto">查询参数</param>
        /// <returns></returns>
        [Route("getWeChatUserByPage")]
        [HttpPost]
        public WeChatUserPaginationViewModel GetWeChatUserByPage([FromBody] WeChatUserByPageDto paramsDto)
        {
            // Paging and filter values come from the POST body.
            return Execute(() => _weChatUserQueryService.GetWeChatUserByPage(paramsDto));
        }
        /// <summary>
        /// 根据微信用户ID查询微信用户
        /// </summary>
        /// <param name="id">微信用户ID</param>
        /// <returns></returns>
        [Route("getWeChatUserById/{id}")]
        [HttpGet]
        public WeChatUserViewModel GetWeChatUserById(int id)
        {
            // Reads one user by the integer id taken from the URL, for example
            // getWeChatUserById/8.
            return Execute(() => _weChatUserQueryService.GetWeChatUserById(id));
        }

        /// <summary>
        /// 修改微信用户信息
        /// </summary>
        /// <param name="command">微信用户信息</param>
        /// <returns></returns>
        [Route("updateWeChatUser")]
        [HttpPost]
        public void Update([FromBody] UpdateWeChatUserCommand command)
        {
            // The whole update command is bound from the JSON body, and nothing is returned.
            Execute(() => _weChatUserLogic.Update(command));
        }
        /// <summary>
        /// 删除微信用户
        /// </summary>
        /// <param name="id">微信用户ID</param>
        /// <returns></returns>
        [Route("deleteWeChatUser/{id}")]
        [HttpPost]
        public void Delete(int id)
        {
            // Deletion is a POST with the id in the URL and no body, not an HTTP DELETE.
            Execute(() => _weChatUserLogic.Delete(id));
        }
        /// <summary>
        /// 修改微信用户的黑白名单状态
        /// </summary>
        /// <param name="command">修改微信用户的黑白名单状态</param>
        /// <returns></returns>
        [Route("updateIsInBlackList")]
        [HttpPost]
        public void UpdateIsInBlackList([FromBody] WeChatUserUpdateInBlackListCommand command)
        {
            // Blacklist status changes through its own command, separate from the general update
            // above.
            Execute(() => _weChatUserLogic.UpdateIsInBlackList(command));
        }
    }
}

/*
 * Exposes system-user administration over HTTP. Each action hands its body or route value either
 * to the user logic service (add, update, delete, password change) or to the user query service
 * (paged list, single user), and returns that service's result unchanged. Every call runs inside
 * the base controller's Execute wrapper. Routes are absolute attribute routes, so one URL can
 * serve two actions that differ only by HTTP verb.
 */
namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    using System.Web.Http;
    using JALNOVO.Common.Web;
    using NordeFen.UnattendedWeighing.Logic.Command;
    using NordeFen.UnattendedWeighing.Logic.Interface;
    using NordeFen.UnattendedWeighing.QueryService.Interface;
    using NordeFen.UnattendedWeighing.QueryService.DTO;

    public class SystemUserController : BaseApiController
    {
        private readonly ISystemUserLogic _systemUserLogic;
        private readonly ISystemUserQueryService _systemUserQueryService;
        /// <summary>
        /// Both services arrive through constructor injection and are held read-only for the life
        /// of the controller.
        /// </summary>
        public SystemUserController(ISystemUserLogic systemUserLogic, ISystemUserQueryService systemUserQueryService)
        {
            _systemUserLogic = systemUserLogic;
            _systemUserQueryService = systemUserQueryService;
        }

        ///  <summary>
        ///  新增用户
        ///  </summary>
        ///  <param name="command"></param>
        [Route("api/users/")]
        [HttpPost]
        public void AddUser([FromBody] AddSystemUserCommand command)
        {
            Execute(() => { _systemUserLogic.Add(command); });
        }

        ///  <summary>
        ///  修改用户信息
        ///  </summary>
        ///  <param name="command"></param>
        [Route("api/users/")]
        [HttpPut]
        public void UpdateUser([FromBody] UpdateSystemUserCommand command)
        {
            // Shares the api/users/ route with AddUser; a PUT reaches this action and a POST
            // reaches AddUser.
            Execute(() => { _systemUserLogic.Update(command); });
        }
        ///  <summary>
        ///  根據员工编号删除员工信息
        ///  </summary>
        ///  <param name="userId"></param>
        [Route("api/users/{userId}")]
        [HttpDelete]
        public void DeleteUserById(string userId)
        {
            Execute(() => { _systemUserLogic.Delete(userId); });
        }

        ///  <summary>
        ///  修改密码
        ///  </summary>
        ///  <param name="command"></param>
        [Route("api/users/updatePassword/")]
        [HttpPut]
        public string EditPassword([FromBody] UpdatePasswordCommand command)
        {
            // Returns the string the logic layer produces for the password change, passed through
            // Execute unchanged.
            return Execute(() => _systemUserLogic.EditPassword(command));
        }
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="command"></param>
        [Route("api/users/pagination")]
        [HttpPost]
        public QueryService.ViewModel.SystemUserPaginationViewModel GetSystemUserByPage([FromBody] SystemUserByPageDto command)
        {
            // Paging uses POST, so the filter and page settings travel as a JSON body rather than
            // in the query string.
            return Execute(() => _systemUserQueryService.GetSystemUserByPage(command));
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        [Route("api/users/{userId}")]
        [HttpGet]
        public QueryService.ViewModel.SystemUserViewModel GetUserById(string userId)
        {
            // Shares api/users/{userId} with DeleteUserById; GET reads the user while DELETE
            // removes it.
            return Execute(() => _systemUserQueryService.GetUserByUserId(userId));
        }

    }
}

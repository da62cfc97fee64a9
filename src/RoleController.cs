/*
 * Manages roles and their function permissions. Add, update, delete and permission changes go to
 * the role logic, while lookups, paging and a role's function view come from the role query
 * service. Every action runs its call through the inherited Execute helper.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Collections.Generic;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class RoleController : BaseApiController
    {
        private readonly IRoleQueryService _roleQueryService;
        private readonly IRoleLogic _roleLogic;

        public RoleController(IRoleQueryService roleQueryService, IRoleLogic roleLogic)
        {
            _roleQueryService = roleQueryService;
            _roleLogic = roleLogic;
        }

        /// <summary>
        /// Add and update share api/roles/ and are told apart by POST versus PUT, with each command
        /// bound from the body.
        /// </summary>
        [Route("api/roles/")]
        [HttpPost]
        public void AddRole(AddRoleCommand command)
        {
            Execute(() =>
            {
                _roleLogic.Add(command);
            });
        }

        [Route("api/roles/")]
        [HttpPut]
        public void UpdateRole(UpdateRoleCommand command)
        {
            Execute(() =>
            {
                _roleLogic.Update(command);
            });
        }

        [Route("api/roles/{roleId}")]
        [HttpDelete]
        public void DeleteRoleById(string roleId)
        {
            Execute(() =>
            {
                _roleLogic.Delete(roleId);
            });
        }

        /// <summary>
        /// The literal user segment is matched ahead of the {roleId} parameter route, so
        /// api/roles/user never reaches GetRoleById.
        /// </summary>
        [Route("api/roles/user")]
        [HttpGet]
        public List<RoleForUserViewModel> GetRoles()
        {
            return Execute(() => _roleQueryService.GetRolesForUser());
        }

        [Route("api/roles/pagination")]
        [HttpPost]
        public RolePaginationViewModel GetRolesByPage([FromBody]RoleByPageDto command)
        {
            return Execute(() => _roleQueryService.GetRoleByPage(command));
        }

        [Route("api/roles/{roleId}")]
        [HttpGet]
        public RoleViewModel GetRoleById(string roleId)
        {
            return Execute(() => _roleQueryService.GetRoleByRoleId(roleId));
        }

        /// <summary>
        /// Reads the function assignment of the single role named in the path, with roleId passed
        /// on as an unparsed string.
        /// </summary>
        [Route("api/roles/{roleId}/functions/")]
        [HttpGet]
        public RoleFunctionViewModel GetRoleFunction(string roleId)
        {
            return Execute(() => _roleQueryService.GetRoleFunction(roleId));
        }

        /// <summary>
        /// Permission changes post to a route without a role id, so UpdatePower receives only the
        /// command.
        /// </summary>
        [Route("api/roles/functions/")]
        [HttpPost]
        public void PowerFunction(PowerFunctionCommand command)
        {
            Execute(() =>
            {
                _roleLogic.UpdatePower(command);
            });
        }
    }
}

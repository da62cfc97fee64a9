/*
 * Exposes login, logout and token-check HTTP endpoints. Each endpoint hands the JSON body straight
 * to the injected user logic and returns its result through the base controller's Execute wrapper.
 */
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using JALNOVO.Common.Data;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// 身份验证
    /// </summary>
    public class AuthenticationController : BaseApiController
    {
        /// <summary>
        /// The user logic is the only dependency, and all three actions call it.
        /// </summary>
        private readonly ISystemUserLogic _systemUserLogic;

        public AuthenticationController(ISystemUserLogic systemUserLogic)
        {
            _systemUserLogic = systemUserLogic;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="command"></param>
        [Route("api/login")]
        [HttpPost]
        [AllowAnonymous]
        public LoginUserInformation Login([FromBody] LoginCommand command)
        {
            // AllowAnonymous lets this action run for a caller who is not yet authenticated. The
            // logic's user information is returned unchanged.
            return Execute(() => _systemUserLogic.Login(command));
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="command"></param>
        [Route("api/logout")]
        [HttpPost]
        [AllowAnonymous]
        public void Logout([FromBody] LogoutCommand command)
        {
            // Logout is also anonymous and returns nothing to the caller.
            Execute(()=>_systemUserLogic.Logout(command));
        }

        /// <summary>
        /// token验证
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("api/verification")]
        [HttpPost]
        [AllowAnonymous]
        public LoginUserInformation VerificationToken([FromBody] VerificationCommand command)
        {
            // Anonymous too, so a token can be checked without first passing authorization. It
            // yields the same user information type that login returns.
            return Execute(()=>_systemUserLogic.VerificationToken(command));
        }
    }
}

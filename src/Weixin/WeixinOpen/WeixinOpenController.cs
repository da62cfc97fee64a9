/*
 * Handles WeChat sign-in and data decryption under api/Weixin/open. An anonymous auth call passes
 * a code to the WeixinOpen logic. The login, register and decrypt calls then take the open id or
 * session key from the CurrentWeixin identity supplied by the base controller.
 */
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO.Weixin.WeixinOpen;
using NordeFen.UnattendedWeighing.Logic.Interface.Weixin.WeixinOpen;
using JALNOVO.Common.Data;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.Weixin.WeixinOpen
{
    /// <summary>
    ///  api/weixin
    /// </summary>
    [RoutePrefix("api/Weixin/open")]
    public class WeixinOpenController : BaseWeixinOpenApiController
    {
        private readonly IWeixinOpenLogic _WeixinOpenLogic;

        public WeixinOpenController(
            IWeixinOpenLogic WeixinOpenLogic
        )
        {
            _WeixinOpenLogic = WeixinOpenLogic;
        }

        /// <summary>
        /// 微信授权认证接口
        /// </summary>
        [AllowAnonymous]
        [Route("auth"), HttpPost]
        public string Auth(string code)
        {
            // The only action marked AllowAnonymous. The code comes from the query string, and the
            // string the logic returns is sent back.
            return Execute(() => _WeixinOpenLogic.Auth(code));
        }

        /// <summary>
        ///  微信登录接口
        /// </summary>
        [AllowNotRegisted]
        [Route("login"), HttpPost]
        public WeChatLoginUserInformation Login()
        {
            // Takes no request data; the open id comes solely from CurrentWeixin.
            return Execute(() => _WeixinOpenLogic.Login(this.CurrentWeixin.OpenId));
        }

        /// <summary>
        /// 注册
        /// </summary>
        [AllowNotRegisted]
        [Route("registed"), HttpPost]
        public WeChatLoginUserInformation Register([FromBody] WeixinRegisterCommand command)
        {
            // The body supplies the registration details, while the open id is taken from
            // CurrentWeixin rather than from the request.
            return Execute(() => _WeixinOpenLogic.Register(command, this.CurrentWeixin.OpenId));
        }

        /// <summary>
        /// 解密微信携带的手机号码
        /// </summary>
        [AllowNotRegisted]
        [Route("decode/phonenumber"), HttpPost]
        public WeixinOpenPhoneNumber DecodePhoneNumber(string encryptedData, string iv)
        {
            // encryptedData and iv are simple types, so they bind from the query string even
            // though this is a POST. The session key comes from CurrentWeixin rather than from the
            // client.
            return Execute(() => _WeixinOpenLogic.DecodePhoneNumber(encryptedData, iv, this.CurrentWeixin.SessionKey));
        }

        /// <summary>
        /// 解密微信携带的用户信息
        /// </summary>
        [AllowNotRegisted]
        [Route("decode/userinfo"), HttpPost]
        public WeixinOpenUserInfo DecodeUserInfo(string encryptedData, string iv)
        {
            // Like the phone number call, the data is encrypted with the session key held on CurrentWeixin.
            return Execute(() => _WeixinOpenLogic.DecodeUserInfo(encryptedData, iv, this.CurrentWeixin.SessionKey));
        }
    }
}

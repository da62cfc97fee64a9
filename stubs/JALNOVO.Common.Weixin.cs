// Stand-in for the Weixin part of JALNOVO.Common.Web / .Data, the maker's unpublished shared library: the
// base controllers of the mini-program and enterprise WeChat APIs, their own session check (Bearer <Weixin
// session token>; the program implements IWeixinSessionStore), and the signed-in WeChat user's information.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace JALNOVO.Common.Data
{
    public class WeChatLoginUserInformation
    {
        public int Id { get; set; }
        public string OpenId { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public int UserType { get; set; }
        public bool IsInBlackList { get; set; }
        public List<int> CompanyIds { get; set; } = new List<int>();
    }
}

namespace JALNOVO.Common.Web
{
    /// <summary>A mini-program session; WeChatUserId is null before registration.</summary>
    public class WeixinSessionInformation
    {
        public string OpenId { get; set; }
        public string SessionKey { get; set; }
        public int? WeChatUserId { get; set; }
    }

    public interface IWeixinSessionStore
    {
        WeixinSessionInformation Find(string token);
    }

    /// <summary>Lets a session whose user has not registered reach the action.</summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Class)]
    public class AllowNotRegistedAttribute : System.Attribute { }

    [WeixinSessionAuthorize]
    public abstract class BaseWeixinOpenApiController : BaseApiController, IOwnSessionController
    {
        internal const string SessionPropertyKey = "WeixinSession";

        protected WeixinSessionInformation CurrentWeixin
            => Request.Properties.TryGetValue(SessionPropertyKey, out var session) ? (WeixinSessionInformation)session : null;
    }

    /// <summary>Its entry turns an enterprise code into the user, so it needs neither the web token nor a session.</summary>
    public abstract class BaseWeixinWorkApiController : BaseApiController, IOwnSessionController { }

    public class WeixinSessionAuthorizeAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any())
                return;
            var header = actionContext.Request.Headers.Authorization;
            var store = (IWeixinSessionStore)actionContext.ControllerContext.Configuration.DependencyResolver.GetService(typeof(IWeixinSessionStore));
            var session = header != null && header.Scheme == "Bearer" && !string.IsNullOrEmpty(header.Parameter)
                ? store.Find(header.Parameter) : null;
            if (session == null)
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "微信未登录或登录已过期");
            else if (session.WeChatUserId == null && !actionContext.ActionDescriptor.GetCustomAttributes<AllowNotRegistedAttribute>().Any())
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, "微信用户未注册");
            else
                actionContext.Request.Properties[BaseWeixinOpenApiController.SessionPropertyKey] = session;
        }
    }
}

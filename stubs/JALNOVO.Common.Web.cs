// Stand-in for JALNOVO.Common.Web, the maker's shared web library, which is not published.
// Only the members that this project's controllers use: Execute and its error response, the
// bearer-token check that [AllowAnonymous] lifts, PagedCollection<T>, and the Weixin base controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using log4net;

namespace JALNOVO.Common.Web
{
    public abstract class BaseApiController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseApiController));

        protected T Execute<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (HttpResponseException)
            {
                throw;
            }
            catch (Exception e)
            {
                var error = e.GetBaseException();
                Log.Error(error.Message, e);
                // Mistakes of the caller (bad input, unknown ids) are 400; anything else is 500.
                var status = error is ArgumentException || error is InvalidOperationException || error is KeyNotFoundException
                    || error is FormatException || error is UnauthorizedAccessException
                    ? HttpStatusCode.BadRequest : HttpStatusCode.InternalServerError;
                throw new HttpResponseException(Request.CreateErrorResponse(status, error.Message));
            }
        }

        protected void Execute(Action action)
        {
            Execute<object>(() => { action(); return null; });
        }
    }

    /// <summary>
    /// Every action needs a valid "Authorization: Bearer token" unless it or its controller is
    /// [AllowAnonymous]; the program hands in how a token is turned into the signed-in user.
    /// </summary>
    public class TokenAuthorizeAttribute : AuthorizationFilterAttribute
    {
        private readonly Func<string, Data.LoginUserInformation> _validate;

        public TokenAuthorizeAttribute(Func<string, Data.LoginUserInformation> validate)
        {
            _validate = validate;
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any()
                || actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any()
                || actionContext.ControllerContext.Controller is IOwnSessionController)
                return;
            var header = actionContext.Request.Headers.Authorization;
            Data.LoginUserInformation user = null;
            if (header != null && header.Scheme == "Bearer" && !string.IsNullOrEmpty(header.Parameter))
                user = _validate(header.Parameter);
            if (user == null)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "未登录或登录已过期");
                return;
            }
            var principal = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(user.LoginName), new string[0]);
            System.Threading.Thread.CurrentPrincipal = principal;
            if (HttpContext.Current != null)
                HttpContext.Current.User = principal;
        }
    }

    /// <summary>
    /// One page of a query's results.
    /// </summary>
    public class PagedCollection<T>
    {
        public int PageNumber { get; set; }
        public int PerPageResults { get; set; }
        public int TotalCount { get; set; }
        public List<T> Results { get; set; } = new List<T>();
    }

    /// <summary>
    /// A controller that checks its own session (the Weixin ones) instead of the web token.
    /// </summary>
    public interface IOwnSessionController
    {
    }
}

/*
 * Declares a controller on the shared base class with an empty constructor and no actions of its
 * own.
 */
namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    using System.Net.Http;
    using System.Web.Http;
    using System.Web;


    using JALNOVO.Common.Web;
    using NordeFen.UnattendedWeighing.Entities.Membership;

    public class UpdatePasswordController : BaseApiController
    {
        public UpdatePasswordController()
        {

        }
    }
}

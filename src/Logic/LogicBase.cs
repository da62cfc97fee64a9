using System;
using System.Web;
using Newtonsoft.Json;
using NordeFen.UnattendedWeighing.Entities;
using NordeFen.UnattendedWeighing.UpdateRepository;

namespace NordeFen.UnattendedWeighing.Logic
{
    public abstract class LogicBase
    {
        private static readonly UpdateRepository<OperationLog> OperationLogs = new UpdateRepository<OperationLog>();

        /// <summary>
        /// The login name of the signed-in user, or null outside a signed-in request.
        /// </summary>
        protected static string CurrentLoginName
        {
            get
            {
                var user = HttpContext.Current?.User ?? System.Threading.Thread.CurrentPrincipal;
                return user != null && user.Identity.IsAuthenticated ? user.Identity.Name : null;
            }
        }

        /// <summary>
        /// Records a command that was carried out in the OperationLog table.
        /// </summary>
        protected static void Record(object command, string operation = null)
        {
            OperationLogs.Insert(new OperationLog
            {
                CommandName = operation ?? command?.GetType().Name,
                Content = command is string ? (string)command : JsonConvert.SerializeObject(command),
                Operator = CurrentLoginName,
                CreateTime = DateTime.Now
            });
        }

        /// <summary>
        /// Refuses a command that breaks a rule, with the message the caller sees.
        /// </summary>
        protected static void Require(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }
    }
}

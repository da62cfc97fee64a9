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

    /// <summary>
    /// Copies the properties of a command onto the entity that have the same name and type.
    /// </summary>
    internal static class CommandCopy
    {
        public static T CopyTo<T>(this object command, T entity)
        {
            foreach (var source in command.GetType().GetProperties())
            {
                var target = typeof(T).GetProperty(source.Name);
                if (target != null && target.CanWrite && target.PropertyType == source.PropertyType)
                    target.SetValue(entity, source.GetValue(command));
            }
            return entity;
        }
    }
}

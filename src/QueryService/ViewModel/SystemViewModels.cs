/*
 * Declares the system management shapes: users with their role names and ids, roles, functions,
 * the menu tree, logs, operation logs, dictionary items and the string-keyed drop-down item. Each
 * listed kind has its own paged collection type.
 */
using System;
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities;
using NordeFen.UnattendedWeighing.Entities.Membership;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    /// <summary>
    /// Derives from no entity, so only these fields reach callers. RoleNames is a single string
    /// while RoleIds is a list, and RoleIds has no initializer.
    /// </summary>
    public class SystemUserViewModel
    {
        public string Id { get; set; }
        public string LoginName { get; set; }
        public string UserName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool IsEnabled { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
        public string RoleNames { get; set; }
        public List<string> RoleIds { get; set; }
    }

    public class SystemUserPaginationViewModel : PagedCollection<SystemUserViewModel>
    {
    }

    public class RoleViewModel : Role
    {
    }

    public class RolePaginationViewModel : PagedCollection<RoleViewModel>
    {
    }

    public class RoleForUserViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Pairs one role Id with the Ids of its functions. FunctionIds is null until assigned.
    /// </summary>
    public class RoleFunctionViewModel
    {
        public string RoleId { get; set; }
        public List<string> FunctionIds { get; set; }
    }

    public class FunctionViewModel : Function
    {
        public string ParentName { get; set; }
    }

    public class FunctionPaginationViewModel : PagedCollection<FunctionViewModel>
    {
    }

    public class MenuViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int Sort { get; set; }
        /// <summary>
        /// Initialized to an empty list so a menu node can take children without a null check. A
        /// leaf therefore carries an empty list rather than null.
        /// </summary>
        public List<MenuViewModel> Children { get; set; } = new List<MenuViewModel>();
    }

    public class LogViewModel
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string Thread { get; set; }
        public string Level { get; set; }
        public string Logger { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
    }

    public class LogPaginationViewModel : PagedCollection<LogViewModel>
    {
    }

    public class OperationLogViewModel : OperationLog
    {
    }

    public class OperationLogPaginationViewModel : PagedCollection<OperationLogViewModel>
    {
    }

    /// <summary>
    /// Keyed by int, where DropDownViewModel below is keyed by string. The weighbridge type choices
    /// for shipping lists use the string one.
    /// </summary>
    public class DictViewModel
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class DictTypeViewModel
    {
        public string Type { get; set; }
        public string TypeName { get; set; }
        public string Remark { get; set; }
    }

    public class DictionaryViewModel : DictionaryItem
    {
        public string TypeName { get; set; }
    }

    public class DictionaryPaginationViewModel : PagedCollection<DictionaryViewModel>
    {
    }

    public class DropDownViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

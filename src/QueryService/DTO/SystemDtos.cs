/*
 * Holds the paging filters for system users, roles, functions, logs, operation logs and
 * dictionaries. Each class inherits its paging from PageDtoBase, and its optional time ranges are
 * nullable.
 */
using System;

namespace NordeFen.UnattendedWeighing.QueryService.DTO
{
    public class SystemUserByPageDto : PageDtoBase
    {
        public string LoginName { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Nullable, so enabled users, disabled users or both can be listed.
        /// </summary>
        public bool? IsEnabled { get; set; }
    }

    public class RoleByPageDto : PageDtoBase
    {
        public string Name { get; set; }
    }

    public class FunctionByPageDto : PageDtoBase
    {
        public string Name { get; set; }
        /// <summary>
        /// A string, unlike the int ids used by the other filters.
        /// </summary>
        public string ParentId { get; set; }
    }

    public class LogByPageDto : PageDtoBase
    {
        public string Level { get; set; }
        public string Message { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }

    public class OperationLogByPageDto : PageDtoBase
    {
        public string CommandName { get; set; }
        public string Operator { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }

    public class DictionaryByPageDto : PageDtoBase
    {
        public string DictType { get; set; }
        public string Name { get; set; }
    }
}

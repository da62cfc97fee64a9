/*
 * Reads users, roles, functions, logs, dictionaries and drop-down lists for the system pages. Each
 * paged read hands a filtered select to Page, with the DTO as both SQL parameters and paging
 * input, and gives its own default order. GetFunctionsByLoginName takes the login name from the
 * current HTTP context and nests the granted menu functions into a tree by ParentId. Drop-down
 * lists can start with an all entry whose Id is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    public class SystemUserQueryService : QueryServiceBase, ISystemUserQueryService
    {
        /// <summary>
        /// Selects chosen user fields and adds RoleNames. RoleNames holds the user's role names
        /// joined by commas in name order, or null when the user has no role.
        /// </summary>
        private const string Select = @"select u.Id, u.LoginName, u.UserName, u.Phone, u.Email, u.IsEnabled, u.Remark, u.CreateTime,
            (select group_concat(r.Name order by r.Name) from UserRole ur join Role r on r.Id=ur.RoleId where ur.UserId=u.Id) RoleNames
            from SystemUser u";

        public SystemUserPaginationViewModel GetSystemUserByPage(SystemUserByPageDto dto)
        {
            dto = dto ?? new SystemUserByPageDto();
            // IsEnabled must match exactly, and the newest users come first by default.
            return Page<SystemUserPaginationViewModel, SystemUserViewModel>(Select + @"
                where (@LoginName is null or u.LoginName like concat('%',@LoginName,'%'))
                and (@UserName is null or u.UserName like concat('%',@UserName,'%'))
                and (@IsEnabled is null or u.IsEnabled=@IsEnabled)", dto, dto, "CreateTime desc");
        }

        public SystemUserViewModel GetUserByUserId(string userId)
        {
            // Returns null for an unknown Id, and RoleIds is then left unread.
            var user = QueryFirst<SystemUserViewModel>(Select + " where u.Id=@userId", new { userId });
            if (user != null)
                user.RoleIds = Query<string>("select RoleId from UserRole where UserId=@userId", new { userId });
            return user;
        }
    }

    public class RoleQueryService : QueryServiceBase, IRoleQueryService
    {
        public List<RoleForUserViewModel> GetRolesForUser()
        {
            // Returns the Id and name of every role, ordered by name.
            return Query<RoleForUserViewModel>("select Id, Name from Role order by Name");
        }

        public RolePaginationViewModel GetRoleByPage(RoleByPageDto dto)
        {
            dto = dto ?? new RoleByPageDto();
            // Roles are paged newest first unless OrderProperty names a column.
            return Page<RolePaginationViewModel, RoleViewModel>(
                "select * from Role where (@Name is null or Name like concat('%',@Name,'%'))", dto, dto, "CreateTime desc");
        }

        public RoleViewModel GetRoleByRoleId(string roleId)
        {
            return QueryFirst<RoleViewModel>("select * from Role where Id=@roleId", new { roleId });
        }

        public RoleFunctionViewModel GetRoleFunction(string roleId)
        {
            // Always returns a model. FunctionIds is empty for a role with no functions or an
            // unknown Id.
            return new RoleFunctionViewModel
            {
                RoleId = roleId,
                FunctionIds = Query<string>("select FunctionId from RoleFunction where RoleId=@roleId", new { roleId })
            };
        }
    }

    public class FunctionQueryService : QueryServiceBase, IFunctionQueryService
    {
        /// <summary>
        /// The self join gives each function its parent's name, or null for a top-level function.
        /// </summary>
        private const string Select = "select f.*, p.Name ParentName from `Function` f left join `Function` p on p.Id=f.ParentId";

        public FunctionPaginationViewModel GetFunctionByPage(FunctionByPageDto dto)
        {
            dto = dto ?? new FunctionByPageDto();
            // The default order is Sort, so functions page in menu order.
            return Page<FunctionPaginationViewModel, FunctionViewModel>(Select + @"
                where (@Name is null or f.Name like concat('%',@Name,'%')) and (@ParentId is null or f.ParentId=@ParentId)",
                dto, dto, "Sort");
        }

        public FunctionViewModel GetFunctionById(string functionId)
        {
            return QueryFirst<FunctionViewModel>(Select + " where f.Id=@functionId", new { functionId });
        }

        /// <summary>
        /// The menu tree of the signed-in user: the menu functions that any of their roles grants.
        /// </summary>
        public List<MenuViewModel> GetFunctionsByLoginName()
        {
            // With no request or no signed-in user the name is null. Null matches no LoginName, so
            // the menu comes back empty.
            var loginName = HttpContext.Current?.User?.Identity?.Name;
            // distinct removes the repeats that arise when several roles grant the same function.
            // That keeps the Ids unique for the dictionary below.
            var functions = Query<FunctionViewModel>(@"select distinct f.* from SystemUser u join UserRole ur on ur.UserId=u.Id join RoleFunction rf on rf.RoleId=ur.RoleId
                join `Function` f on f.Id=rf.FunctionId where u.LoginName=@loginName and f.IsMenu=1 order by f.Sort, f.Name", new { loginName });
            // Each granted function becomes exactly one node, keyed by Id so that its children can
            // find it.
            var menus = functions.ToDictionary(f => f.Id, f => new MenuViewModel { Id = f.Id, Name = f.Name, Code = f.Code, Url = f.Url, Icon = f.Icon, Sort = f.Sort });
            var roots = new List<MenuViewModel>();
            // Visiting in Sort order keeps each parent's children, and the roots, in that order.
            foreach (var f in functions)
            {
                // A function whose parent is not granted, or is not a menu, becomes a root instead
                // of being dropped.
                if (f.ParentId != null && menus.TryGetValue(f.ParentId, out var parent))
                    parent.Children.Add(menus[f.Id]);
                else
                    roots.Add(menus[f.Id]);
            }
            return roots;
        }
    }

    public class LogQueryService : QueryServiceBase, ILogQueryService
    {
        public LogPaginationViewModel GetLogByPage(LogByPageDto dto)
        {
            dto = dto ?? new LogByPageDto();
            // The Date range includes both ends, and the newest entries come first by default.
            return Page<LogPaginationViewModel, LogViewModel>(@"select * from Log
                where (@Level is null or Level=@Level) and (@Message is null or Message like concat('%',@Message,'%'))
                and (@StartTime is null or Date>=@StartTime) and (@EndTime is null or Date<=@EndTime)", dto, dto, "Date desc");
        }

        public List<string> GetAllLogLevels()
        {
            // Returns only the levels that occur in the log.
            return Query<string>("select distinct Level from Log order by Level");
        }
    }

    public class OperationLogQueryService : QueryServiceBase, IOperationLogQueryService
    {
        public OperationLogPaginationViewModel QueryLogByPage(OperationLogByPageDto dto)
        {
            dto = dto ?? new OperationLogByPageDto();
            // Operator must match exactly, while CommandName may match anywhere in the value.
            return Page<OperationLogPaginationViewModel, OperationLogViewModel>(@"select * from OperationLog
                where (@CommandName is null or CommandName like concat('%',@CommandName,'%')) and (@Operator is null or Operator=@Operator)
                and (@StartTime is null or CreateTime>=@StartTime) and (@EndTime is null or CreateTime<=@EndTime)", dto, dto, "Id desc");
        }
    }

    public class DictionaryQueryService : QueryServiceBase, IDictionaryQueryService
    {
        private const string Select = "select d.*, t.TypeName from DictionaryItem d left join DictType t on t.Type=d.DictType";

        public List<DictViewModel> GetAlarmDict(string type)
        {
            // Returns the items of one dictionary type, in Sort order with Id breaking ties.
            return Query<DictViewModel>("select Id, Code, Name from DictionaryItem where DictType=@type order by Sort, Id", new { type });
        }

        public DictionaryPaginationViewModel GetDictionaryByPage(DictionaryByPageDto dto)
        {
            dto = dto ?? new DictionaryByPageDto();
            // Items are grouped by type, then ordered by Sort and Id.
            return Page<DictionaryPaginationViewModel, DictionaryViewModel>(Select + @"
                where (@DictType is null or d.DictType=@DictType) and (@Name is null or d.Name like concat('%',@Name,'%'))",
                dto, dto, "DictType, Sort, Id");
        }

        public List<DictTypeViewModel> GetDictTypes()
        {
            return Query<DictTypeViewModel>("select Type, TypeName, Remark from DictType order by Type");
        }

        public string GetRemarkByType(string dictType)
        {
            // Returns null for an unknown type.
            return QueryFirst<string>("select Remark from DictType where Type=@dictType", new { dictType });
        }

        public DictionaryViewModel GetDictionaryById(int dictId)
        {
            return QueryFirst<DictionaryViewModel>(Select + " where d.Id=@dictId", new { dictId });
        }
    }

    public class DropDownQueryService : QueryServiceBase, IDropDownQueryService
    {
        /// <summary>
        /// Inserts into the list it is given, so the all entry comes first.
        /// </summary>
        private static IList<DropDownViewModel> WithAll(List<DropDownViewModel> items, bool addAllOption)
        {
            if (addAllOption)
                items.Insert(0, new DropDownViewModel { Id = "", Name = "全部" });
            return items;
        }

        /// <summary>
        /// The values of an enum, by number, with their Description text.
        /// </summary>
        public IList<DropDownViewModel> GetListOfEnum<T>(bool addAllOption) where T : struct
        {
            // Id is the enum value's number as text. Name falls back to the member name when the
            // member has no Description.
            return WithAll(Enum.GetValues(typeof(T)).Cast<object>().Select(v => new DropDownViewModel
            {
                Id = Convert.ToInt32(v).ToString(),
                Name = ((DescriptionAttribute)typeof(T).GetField(v.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault())?.Description ?? v.ToString()
            }).ToList(), addAllOption);
        }

        public IList<DropDownViewModel> QueryDictionaryItem(string dictType, bool addAllOption)
        {
            // Each item takes its Code as Id, so picking an entry yields the code, not the row Id.
            return WithAll(Query<DropDownViewModel>("select Code Id, Name from DictionaryItem where DictType=@dictType order by Sort, Id", new { dictType }), addAllOption);
        }
    }
}

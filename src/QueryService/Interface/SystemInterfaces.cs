/*
 * Contracts for system administration queries: users, roles and their functions, menus, logs,
 * operation logs, dictionaries and drop-down lists.
 */
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface ISystemUserQueryService
    {
        SystemUserPaginationViewModel GetSystemUserByPage(SystemUserByPageDto dto);
        /// <summary>
        /// User, role and function ids are strings here, while dictionary ids are integers.
        /// </summary>
        SystemUserViewModel GetUserByUserId(string userId);
    }

    public interface IRoleQueryService
    {
        List<RoleForUserViewModel> GetRolesForUser();
        RolePaginationViewModel GetRoleByPage(RoleByPageDto dto);
        RoleViewModel GetRoleByRoleId(string roleId);
        RoleFunctionViewModel GetRoleFunction(string roleId);
    }

    public interface IFunctionQueryService
    {
        FunctionPaginationViewModel GetFunctionByPage(FunctionByPageDto dto);
        FunctionViewModel GetFunctionById(string functionId);
        /// <summary>
        /// Takes no login name argument.
        /// </summary>
        List<MenuViewModel> GetFunctionsByLoginName();
    }

    public interface ILogQueryService
    {
        LogPaginationViewModel GetLogByPage(LogByPageDto dto);
        /// <summary>
        /// Log levels are returned as plain strings.
        /// </summary>
        List<string> GetAllLogLevels();
    }

    public interface IOperationLogQueryService
    {
        OperationLogPaginationViewModel QueryLogByPage(OperationLogByPageDto dto);
    }

    public interface IDictionaryQueryService
    {
        List<DictViewModel> GetAlarmDict(string type);
        DictionaryPaginationViewModel GetDictionaryByPage(DictionaryByPageDto dto);
        List<DictTypeViewModel> GetDictTypes();
        /// <summary>
        /// Returns a single text for a dictionary type.
        /// </summary>
        string GetRemarkByType(string dictType);
        DictionaryViewModel GetDictionaryById(int dictId);
    }

    public interface IDropDownQueryService
    {
        /// <summary>
        /// T is restricted to value types, and addAllOption asks for an extra "all" entry in the
        /// list.
        /// </summary>
        IList<DropDownViewModel> GetListOfEnum<T>(bool addAllOption) where T : struct;
        IList<DropDownViewModel> QueryDictionaryItem(string dictType, bool addAllOption);
    }
}

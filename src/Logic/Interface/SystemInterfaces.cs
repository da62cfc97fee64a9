/*
 * Declares the contracts for system users and their login tokens, roles and their function
 * permissions, the function tree, and the dictionary.
 */
using JALNOVO.Common.Data;
using NordeFen.UnattendedWeighing.Logic.Command;

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface ISystemUserLogic
    {
        LoginUserInformation Login(LoginCommand command);
        void Logout(LogoutCommand command);
        LoginUserInformation VerificationToken(VerificationCommand command);
        void Add(AddSystemUserCommand command);
        void Update(UpdateSystemUserCommand command);
        void Delete(string userId);
        string EditPassword(UpdatePasswordCommand command);
    }

    public interface IRoleLogic
    {
        void Add(AddRoleCommand command);
        void Update(UpdateRoleCommand command);
        void Delete(string roleId);
        void UpdatePower(PowerFunctionCommand command);
    }

    public interface IFunctionLogic
    {
        void Add(AddFunctionCommand command);
        void Update(UpdateFunctionCommand command);
        /// <summary>
        /// FunctionLogic refuses this while the function has child functions, and it removes the
        /// function's role links before the row itself.
        /// </summary>
        void Delete(string functionId);
    }

    public interface IDictionaryLogic
    {
        void AddNewType(DictionaryAddCommand command);
        void AddDictionary(DictionaryAddCommand command);
        /// <summary>
        /// Update is the only write here that reports a bool; the other writes return nothing,
        /// except logins, token checks and password edits, which return a value.
        /// </summary>
        bool Update(DictionaryEditCommand command);
        void Delete(string dictId);
    }
}

/*
 * Declares the WeChat-facing contracts: the servers' code exchanges, mini-program sign-in and
 * registration with decoding of encrypted phone and profile data, upkeep and black-listing of
 * WeChat users, enterprise WeChat departments and permissions, and web account configs with a
 * workbook import.
 */
using System.IO;
using JALNOVO.Common.Data;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO.Weixin.WeixinOpen;

namespace NordeFen.UnattendedWeighing.Logic.Interface.Weixin
{
    /// <summary>The mini program's code-to-session call of WeChat's servers.</summary>
    public interface IWeixinOpenServer
    {
        WeixinCodeSession CodeToSession(string code);
    }

    /// <summary>Enterprise WeChat's code-to-user call.</summary>
    public interface IWeixinWorkServer
    {
        string GetUserId(string code);
    }

    /// <summary>
    /// Holds the two values that code-to-session returns: the user's OpenId and the SessionKey for
    /// that login.
    /// </summary>
    public class WeixinCodeSession
    {
        public string OpenId { get; set; }
        public string SessionKey { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.Weixin.WeixinOpen
{
    public interface IWeixinOpenLogic
    {
        string Auth(string code);
        WeChatLoginUserInformation Login(string openId);
        WeChatLoginUserInformation Register(WeixinRegisterCommand command, string openId);
        /// <summary>
        /// These follow WeChat's mini-program scheme, in which encrypted data is opened with the
        /// session key from code-to-session together with the iv sent alongside the data.
        /// </summary>
        WeixinOpenPhoneNumber DecodePhoneNumber(string encryptedData, string iv, string sessionKey);
        WeixinOpenUserInfo DecodeUserInfo(string encryptedData, string iv, string sessionKey);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement
{
    public interface IWeChatUserLogic
    {
        void Update(UpdateWeChatUserCommand command);
        void Delete(int id);
        void UpdateIsInBlackList(WeChatUserUpdateInBlackListCommand command);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface IEnterpriseWeChatLogic
    {
        void EnterpriseWeChatInsert(EnterpriseWeChatEditCommand command);
        void EnterpriseWeChatUpdate(EnterpriseWeChatEditCommand command);
        int CreatePermissions(EditEnterpriseDepartmentCommand command);
        /// <summary>
        /// A department is linked to or unlinked from a permissions entry by that entry's id and
        /// the department number.
        /// </summary>
        void EnterpriseWeChatDepartmentInsert(int permissionsId, string deptNo);
        void EnterpriseWeChatDepartmentDelete(int permissionsId, string deptNo);
    }

    public interface IWeChatPermissionsLogic
    {
        void Update(UpdateWeChatCommand command);
    }

    public interface IWebAccountConfigLogic
    {
        void AddWebAccountConfig(AddWebAccountConfigCommand command);
        void UpdateWebAccountConfig(EditWebAccountConfigCommand command);
        void DeleteWebAccountConfig(int id);
        /// <summary>
        /// Import takes the stream and the name of the uploaded file, like the other Import members
        /// of the logic layer.
        /// </summary>
        void Import(Stream stream, string fileName);
    }
}

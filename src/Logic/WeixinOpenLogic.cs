/*
 * Handles mini-program sign-in and the decryption of data that the mini program encrypted. Auth
 * sends a login code to the server, stores the session it gets back with an expiry time, and
 * returns the stored key as a string token, which Find matches against the session Id. Find then
 * links the session to a registered user through its OpenId. Login and Register both look up the
 * user by OpenId and return the same login information, with the user's company ids taken from the
 * permission table. The phone-number and user-info decoders share one AES-and-JSON routine.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JALNOVO.Common.Data;
using JALNOVO.Common.Web;
using Newtonsoft.Json;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO.Weixin.WeixinOpen;
using NordeFen.UnattendedWeighing.Logic.Interface.Weixin;
using NordeFen.UnattendedWeighing.Logic.Interface.Weixin.WeixinOpen;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>Mini-program sign-in: a code becomes a session whose OpenId finds or registers the WeChat user;
    /// what the mini program encrypted with the session key (AES-128-CBC, all in base64) is decrypted here.</summary>
    public class WeixinOpenLogic : LogicBase, IWeixinOpenLogic, IWeixinSessionStore
    {
        private readonly IWeixinOpenServer _server;
        private readonly IUpdateRepository<WeixinSession> _sessions;
        private readonly IUpdateRepository<WeChatUser> _users;
        private readonly IUpdateRepository<WeChatPermission> _permissions;

        public WeixinOpenLogic(IWeixinOpenServer server, IUpdateRepository<WeixinSession> sessions,
            IUpdateRepository<WeChatUser> users, IUpdateRepository<WeChatPermission> permissions)
        {
            _server = server;
            _sessions = sessions;
            _users = users;
            _permissions = permissions;
        }

        public string Auth(string code)
        {
            Require(!string.IsNullOrWhiteSpace(code), "code 不能为空");
            // The lifetime comes from the TokenExpireHours app setting and defaults to 12 hours
            // when the setting is absent, so a session made at 08:00 expires at 20:00 local time.
            // A value that is not an integer makes int.Parse throw before any session is stored.
            var hours = int.Parse(ConfigurationManager.AppSettings["TokenExpireHours"] ?? "12");
            return (string)_sessions.Insert(_server.CodeToSession(code).CopyTo(new WeixinSession { ExpireTime = DateTime.Now.AddHours(hours) }));
        }

        public WeixinSessionInformation Find(string token)
        {
            // Only a session whose ExpireTime is still in the future matches, so an expired or
            // unknown token gives null.
            var session = _sessions.Find("Id=@token and ExpireTime>@now", new { token, now = DateTime.Now }).FirstOrDefault();
            // WeChatUserId stays null while no user has registered under the session's OpenId, so
            // a valid session does not imply a registered user.
            return session?.CopyTo(new WeixinSessionInformation { WeChatUserId = FindUser(session.OpenId)?.Id });
        }

        public WeChatLoginUserInformation Login(string openId)
        {
            var user = FindUser(openId);
            Require(user != null, "该微信用户尚未注册");
            return Information(user);
        }

        public WeChatLoginUserInformation Register(WeixinRegisterCommand command, string openId)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name) && !string.IsNullOrWhiteSpace(command.PhoneNumber), "姓名和手机号不能为空");
            // Registering twice with one OpenId is refused here, before anything is inserted.
            Require(FindUser(openId) == null, "该微信用户已注册");
            var user = command.CopyTo(new WeChatUser { OpenId = openId, CreateTime = DateTime.Now });
            _users.Insert(user);
            Record(new { OpenId = openId, command }, nameof(WeixinRegisterCommand));
            return Information(user);
        }

        public WeixinOpenPhoneNumber DecodePhoneNumber(string encryptedData, string iv, string sessionKey)
            => Decrypt<WeixinOpenPhoneNumber>(encryptedData, iv, sessionKey);

        public WeixinOpenUserInfo DecodeUserInfo(string encryptedData, string iv, string sessionKey)
            => Decrypt<WeixinOpenUserInfo>(encryptedData, iv, sessionKey);

        /// <summary>
        /// Gives null when no user has this OpenId; if several rows share it, the first row
        /// returned is used.
        /// </summary>
        private WeChatUser FindUser(string openId) => _users.Find("OpenId=@openId", new { openId }).FirstOrDefault();

        /// <summary>
        /// CompanyIds is read from the permission rows with this user's Id, so a user without
        /// permissions gets an empty list rather than null.
        /// </summary>
        private WeChatLoginUserInformation Information(WeChatUser user) => user.CopyTo(new WeChatLoginUserInformation
        {
            UserType = (int)user.UserType,
            CompanyIds = _permissions.Find("WeChatUserId=@Id", new { user.Id }).Select(p => p.CompanyId).ToList()
        });

        /// <summary>
        /// Decoding runs in three steps: the key, IV and data are base64-decoded, the data is
        /// AES-decrypted, and the UTF-8 text is deserialised as JSON into T. Any exception on that
        /// path is swallowed, including bad base64, a wrong key or IV size, bad padding or invalid
        /// JSON. The result then stays null, and the final check reports one common failure.
        /// </summary>
        private static T Decrypt<T>(string encryptedData, string iv, string sessionKey) where T : class
        {
            Require(!string.IsNullOrEmpty(encryptedData) && !string.IsNullOrEmpty(iv), "加密数据和iv不能为空");
            T result = null;
            try
            {
                using (var aes = Aes.Create()) // CBC with PKCS7 padding are Aes's defaults
                {
                    // An AES key must be 16, 24 or 32 bytes, so a 16-byte session key (24 base64
                    // characters) selects AES-128. A key of any other size throws, and the catch
                    // below absorbs it.
                    aes.Key = Convert.FromBase64String(sessionKey);
                    // The IV must be 16 bytes, the AES block size.
                    aes.IV = Convert.FromBase64String(iv);
                    var data = Convert.FromBase64String(encryptedData);
                    using (var decryptor = aes.CreateDecryptor())
                        result = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length)));
                }
            }
            catch (Exception)
            {
            }
            // Also reached when the decrypted JSON is the literal null, which deserialises to
            // null.
            Require(result != null, "解密失败，数据或iv不正确");
            return result;
        }
    }
}

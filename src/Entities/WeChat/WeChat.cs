using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.WeChat
{
    /// <summary>
    /// A user of the mini program (by OpenId) or of enterprise WeChat (by WorkUserId).
    /// </summary>
    public class WeChatUser
    {
        public int Id { get; set; }
        public string OpenId { get; set; }
        public string WorkUserId { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public WeChatUserType UserType { get; set; }
        public string NickName { get; set; }
        public string AvatarUrl { get; set; }
        public bool IsInBlackList { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// A company (step 2's Company) that a WeChat user may act for.
    /// </summary>
    public class WeChatPermission
    {
        public int Id { get; set; }
        public int WeChatUserId { get; set; }
        public int CompanyId { get; set; }
    }

    /// <summary>
    /// A mini-program session: the token handed out by api/Weixin/open/auth.
    /// </summary>
    public class WeixinSession
    {
        public string Id { get; set; }
        public string OpenId { get; set; }
        public string SessionKey { get; set; }
        public DateTime ExpireTime { get; set; }
    }

    /// <summary>
    /// A web account of a company's contact.
    /// </summary>
    public class WebAccountConfig
    {
        public int Id { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }
}

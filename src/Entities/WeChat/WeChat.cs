using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.WeChat
{
    /// <summary>A user of the mini program (by OpenId) or of enterprise WeChat (by WorkUserId).</summary>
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

    /// <summary>A company that a WeChat user may act for.</summary>
    public class WeChatPermission
    {
        public int Id { get; set; }
        public int WeChatUserId { get; set; }
        public int CompanyId { get; set; }
    }

    /// <summary>A mini-program session: Id is the token api/Weixin/open/auth hands out.</summary>
    public class WeixinSession
    {
        public string Id { get; set; }
        public string OpenId { get; set; }
        public string SessionKey { get; set; }
        public DateTime ExpireTime { get; set; }
    }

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

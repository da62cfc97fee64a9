// Stand-ins for WeChat's own sign-in servers, which these machines can't reach: the mini program's
// code-to-session call and enterprise WeChat's code-to-user call. Each answers from the code it is
// given, with no network: a mini-program code gives the OpenId "openid-<code>" and, as session key,
// the base64 of the MD5 of the code (16 bytes, an AES-128 key); an enterprise code is the user id.
using System;
using System.Security.Cryptography;
using System.Text;
using NordeFen.UnattendedWeighing.Logic.Interface.Weixin;

namespace NordeFen.UnattendedWeighing.Stubs
{
    public class WeixinOpenServer : IWeixinOpenServer
    {
        public WeixinCodeSession CodeToSession(string code)
        {
            using (var md5 = MD5.Create())
                return new WeixinCodeSession { OpenId = "openid-" + code, SessionKey = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(code))) };
        }
    }

    public class WeixinWorkServer : IWeixinWorkServer
    {
        public string GetUserId(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("code 不能为空");
            return code;
        }
    }
}

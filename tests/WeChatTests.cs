/*
 * Exercises the mini-program and enterprise WeChat endpoints together with the admin pages for
 * WeChat users, their company permissions, web accounts and ERP photos. A session starts at the
 * open auth endpoint with a unique code and an empty token. The token it returns is then sent on
 * login, register and decrypt calls, while the code itself is the basis of the AES key and of the
 * expected OpenId. Each test builds its own uniquely named users, companies and accounts, so runs
 * do not collide. Most tests end by checking that a repeated or conflicting request is refused.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace NordeFen.UnattendedWeighing.Tests;

public class WeChatTests
{
    /// <summary>
    /// Sends the body as JSON, or an empty object when none is given, and asserts the expected
    /// status with the path, numeric code and body in the failure message. The body is returned for
    /// error statuses too, so callers can read Message.
    /// </summary>
    private static JsonNode Weixin(string path, string token, object body = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        var (code, node) = Send(HttpMethod.Post, path, body ?? new { }, token);
        Assert.True(code == status, $"{path}: {(int)code} {node?.ToJsonString()}");
        return node;
    }

    /// <summary>A mini-program session of a new code, registered when a name is given.</summary>
    private static (string Token, string Code, int Id) Session(string name = null)
    {
        var code = Unique("c");
        // Auth takes no token and returns the session token as a bare string.
        var token = (string)Weixin("api/Weixin/open/auth?code=" + code, "");
        // Id stays 0 when no name is given. Characters 1 to 8 of the code become the phone
        // number's last eight digits, so the code must be at least nine characters long or the
        // range throws; after "139" this gives eleven characters.
        var id = name == null ? 0 : (int)Weixin("api/Weixin/open/registed", token, new { Name = name, PhoneNumber = "139" + code[1..9], UserType = 2 })["Id"];
        return (token, code, id);
    }

    /// <summary>What the mini program sends: AES-128-CBC with the session key the stand-in gives for the code.</summary>
    private static string Encrypted(string path, string code, string json)
    {
        using var aes = Aes.Create();
        // MD5 of the code yields 16 bytes, so the key is AES-128, and the server must derive the
        // same key from the same code.
        aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(code));
        // A fresh random IV goes with each message; both values are base64 encoded and then
        // URL-escaped, because base64 uses +, / and =.
        var iv = RandomNumberGenerator.GetBytes(16);
        // EncryptCbc pads with PKCS7 by default.
        var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), iv);
        return $"{path}?encryptedData={Uri.EscapeDataString(Convert.ToBase64String(data))}&iv={Uri.EscapeDataString(Convert.ToBase64String(iv))}";
    }

    [Fact]
    public void MiniProgramAuthLoginAndRegister()
    {
        var (token, code, _) = Session();
        // Before registration, login answers 400 with a message containing 未注册.
        Assert.Contains("未注册", (string)Weixin("api/Weixin/open/login", token, status: HttpStatusCode.BadRequest)["Message"]);
        var user = Weixin("api/Weixin/open/registed", token, new { Name = "u", PhoneNumber = "137" });
        // The OpenId must be "openid-" followed by the code sent to auth.
        Assert.Equal("openid-" + code, (string)user["OpenId"]);
        Assert.Equal((int)user["Id"], (int)Weixin("api/Weixin/open/login", token)["Id"]);
        // A second registration on the same session is expected to answer 400.
        Weixin("api/Weixin/open/registed", token, new { Name = "u", PhoneNumber = "1" }, HttpStatusCode.BadRequest);
        // An unknown token is refused with 401.
        Weixin("api/Weixin/open/login", "wrong", status: HttpStatusCode.Unauthorized);
    }

    [Fact]
    public void MiniProgramDataIsDecryptedWithTheSessionKey()
    {
        var (token, code, _) = Session();
        // The reply gives field names a capital first letter, e.g. purePhoneNumber comes back as
        // PurePhoneNumber.
        var phone = Weixin(Encrypted("api/Weixin/open/decode/phonenumber", code, "{\"purePhoneNumber\":\"13712345678\"}"), token);
        Assert.Equal("13712345678", (string)phone["PurePhoneNumber"]);
        Assert.Equal("小张", (string)Weixin(Encrypted("api/Weixin/open/decode/userinfo", code, "{\"nickName\":\"小张\"}"), token)["NickName"]);
        // Data encrypted with another session's key is refused.
        Weixin(Encrypted("api/Weixin/open/decode/userinfo", code + "x", "{\"nickName\":\"x\"}"), token, status: HttpStatusCode.BadRequest);
    }

    [Fact]
    public void WeChatUsersAndEnterpriseSignIn()
    {
        var name = Unique("w");
        var (_, _, id) = Session(name);
        // Filtering by the unique name and user type 2 must return the user that Session
        // registered.
        Assert.Equal(id, (int)Post("api/weChatUser/getWeChatUserByPage", new { Name = name, UserType = 2 })["Results"][0]["Id"]);
        var work = Unique("work");
        // Changes the user type to 4 and binds the unique enterprise WeChat user id.
        Post("api/weChatUser/updateWeChatUser", new { Id = id, Name = name, PhoneNumber = "136", UserType = 4, WorkUserId = work });
        Post("api/weChatUser/updateIsInBlackList", new { Id = id, IsInBlackList = true });
        var user = Get("api/weChatUser/getWeChatUserById/" + id);
        Assert.Equal(4, (int)user["UserType"]);
        Assert.True((bool)user["IsInBlackList"]);
        // An enterprise WeChat user id binds to one WeChat user only.
        Refused(HttpMethod.Post, "api/weChatUser/updateWeChatUser", new { Id = Session("v").Id, Name = "x", PhoneNumber = "1", WorkUserId = work });
        // Enterprise authorization takes the bound id as its code and returns the WeChat user
        // bound to it; an unbound code reports IsRegisted as false.
        Assert.Equal(id, (int)Weixin("api/Weixin/work/authorization?code=" + work, "")["WeChatUserId"]);
        Assert.False((bool)Weixin("api/Weixin/work/authorization?code=" + Unique("n"), "")["IsRegisted"]);
        Post("api/weChatUser/deleteWeChatUser/" + id);
        // Deleting the same id a second time is refused.
        Refused(HttpMethod.Post, "api/weChatUser/deleteWeChatUser/" + id);
    }

    [Fact]
    public void WeChatPermissionsAreTheCompaniesAUserMayActFor()
    {
        var names = new[] { Unique("co"), Unique("co") };
        foreach (var n in names)
            Post("api/companys/add", new { Name = n });
        // Ids are taken only for the two new names and sorted ascending, the order the final
        // comparison expects.
        var ids = Get("api/companys/weChatPermissions").AsArray().Where(c => names.Contains((string)c["Name"])).Select(c => (int)c["Id"]).Order().ToArray();
        var name = Unique("p");
        var (token, _, id) = Session(name);
        // The Put call sets the user's company list to both ids.
        Put("api/weChats/", new { Id = id, CompanyIds = ids });
        Assert.Contains(names[0], (string)Post("api/weChats/pagination", new { Name = name })["Results"][0]["CompanyNames"]);
        // Login reports both companies the user may act for.
        Assert.Equal(2, Weixin("api/Weixin/open/login", token)["CompanyIds"].AsArray().Count);
        // An unknown company is refused and the stored list stays.
        Refused(HttpMethod.Put, "api/weChats/", new { Id = id, CompanyIds = new[] { ids[0], -1 } });
        // Assert.Equal compares the sequences element by element, so the stored ids must come back
        // in ascending order.
        Assert.Equal(ids, Get("api/weChats/" + id)["CompanyIds"].AsArray().Select(i => (int)i));
    }

    [Fact]
    public void WebAccounts()
    {
        var account = Unique("acc");
        Post("api/webAccountConfig/addWebAccountConfig", new { Account = account });
        // Adding the same account a second time is refused.
        Refused(HttpMethod.Post, "api/webAccountConfig/addWebAccountConfig", new { Account = account });
        var id = (int)Post("api/webAccountConfig/getWebAccountConfigByPage", new { Account = account })["Results"][0]["Id"];
        Post("api/webAccountConfig/updateWebAccountConfig", new { Id = id, Account = account, Name = "王六" });
        Assert.Equal("王六", (string)Post("api/webAccountConfig/getWebAccountConfigById/" + id)["Name"]);
        string a = Unique("imp"), b = Unique("imp"), template = "api/webAccountConfig/downloadTemplate";
        // Fills the downloaded template with one row of four values starting with the account; the
        // export must then contain that account.
        SiteSettingTests.Import("api/webAccountConfig/import", SiteSettingTests.Filled(template, new[] { a, "甲", "1", "公司A" }));
        Assert.Contains(a, SiteSettingTests.Text("api/webAccountConfig/exportInfo"));
        // Nothing is added when a row repeats an account.
        Assert.Contains(a, (string)SiteSettingTests.Import("api/webAccountConfig/import", SiteSettingTests.Filled(template, new[] { b }, new[] { a })).Body["Message"]);
        // The row for b comes first, yet b is not added because the next row repeats a, and the
        // message names a.
        Assert.Empty(Post("api/webAccountConfig/getWebAccountConfigByPage", new { Account = b })["Results"].AsArray());
        Post("api/webAccountConfig/deleteWebAccountConfig/" + id);
        // Deleting the same id a second time is refused.
        Refused(HttpMethod.Post, "api/webAccountConfig/deleteWebAccountConfig/" + id);
    }

    [Fact]
    public void PhotosAreStoredCompressedAndReadBack()
    {
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAbElEQVR4nA3JQQEAMAgDMZSgpEqqhOepQAlKqmjLN1VFFypcTLHFFSmqmm7UuJlmm2vSP0QLCYsRK05EP0wbGZsxa87EP4YeNHiYYYcbMj+WXrR4mWWXW7I/jj50+JhjjztyP0IHBYcJGy4kPLAsVIExyOP/AAAAAElFTkSuQmCC");
        // Local upload helper: the ERP photo endpoints are called with an empty token, the file
        // goes in a part named "bytes", and the answer is the stored file name.
        string Upload(int type) => (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=" + type, token: "",
            content: new MultipartFormDataContent { { new ByteArrayContent(png), "bytes", "p.png" } });
        string face = Upload(2), signature = Upload(1);
        Assert.EndsWith(".png", signature);
        // The stored name is URL-escaped because it travels in the query, and the file comes back
        // as base64.
        var one = Convert.FromBase64String((string)Ok(HttpMethod.Get, "api/erp/photo/download?fileName=" + Uri.EscapeDataString(face), token: ""));
        // From the same upload, the face file starts with 0xFF while the signature file starts
        // with 0x89, so the two upload types are stored in different forms.
        Assert.Equal(0xFF, one[0]);
        // Download all returns the files in request order, and the first entry must match the
        // single download.
        var all = Ok(HttpMethod.Post, "api/erp/photo/download/all", new[] { face, signature }, "").AsArray();
        Assert.Equal(Convert.ToBase64String(one), (string)all[0]);
        Assert.Equal(0x89, Convert.FromBase64String((string)all[1])[0]);
    }
}

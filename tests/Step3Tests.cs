using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step3Tests
{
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
        var token = (string)Weixin("api/Weixin/open/auth?code=" + code, "");
        var id = name == null ? 0 : (int)Weixin("api/Weixin/open/registed", token, new { Name = name, PhoneNumber = "139" + code[1..9], UserType = 2 })["Id"];
        return (token, code, id);
    }

    /// <summary>What the mini program sends: AES-128-CBC with the session key the stand-in gives for the code.</summary>
    private static string Encrypted(string code, string json, byte[] iv, string path)
    {
        using var aes = Aes.Create();
        aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(code));
        var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), iv);
        return $"{path}?encryptedData={Uri.EscapeDataString(Convert.ToBase64String(data))}&iv={Uri.EscapeDataString(Convert.ToBase64String(iv))}";
    }

    [Fact]
    public void MiniProgramAuthLoginAndRegister()
    {
        var (token, code, _) = Session();
        Assert.Contains("未注册", (string)Weixin("api/Weixin/open/login", token, status: HttpStatusCode.BadRequest)["Message"]);
        var name = Unique("u");
        var user = Weixin("api/Weixin/open/registed", token, new { Name = name, PhoneNumber = "13700000000", UserType = 1 });
        Assert.Equal("openid-" + code, (string)user["OpenId"]);
        Assert.Equal((int)user["Id"], (int)Weixin("api/Weixin/open/login", token)["Id"]);
        Assert.Contains("已注册", (string)Weixin("api/Weixin/open/registed", token, new { Name = name, PhoneNumber = "1" }, HttpStatusCode.BadRequest)["Message"]);
        Weixin("api/Weixin/open/login", "wrong", status: HttpStatusCode.Unauthorized);
        Weixin("api/Weixin/open/auth?code=", "", status: HttpStatusCode.BadRequest);
    }

    [Fact]
    public void MiniProgramDataIsDecryptedWithTheSessionKey()
    {
        var (token, code, _) = Session();
        var iv = RandomNumberGenerator.GetBytes(16);
        var phone = Weixin(Encrypted(code, "{\"phoneNumber\":\"+86 13712345678\",\"purePhoneNumber\":\"13712345678\",\"countryCode\":\"86\"}", iv, "api/Weixin/open/decode/phonenumber"), token);
        Assert.Equal("13712345678", (string)phone["PurePhoneNumber"]);
        var info = Weixin(Encrypted(code, "{\"openId\":\"o1\",\"nickName\":\"小张\",\"gender\":1,\"city\":\"武汉\"}", iv, "api/Weixin/open/decode/userinfo"), token);
        Assert.Equal("小张", (string)info["NickName"]);
        // Data encrypted with another session's key is refused.
        Weixin(Encrypted(code + "x", "{\"nickName\":\"x\"}", iv, "api/Weixin/open/decode/userinfo"), token, status: HttpStatusCode.BadRequest);
    }

    [Fact]
    public void WeChatUsersPageUpdateBlacklistAndDelete()
    {
        var name = Unique("w");
        var (_, _, id) = Session(name);
        var page = Post("api/weChatUser/getWeChatUserByPage", new { Name = name, UserType = 2 });
        Assert.Equal(id, (int)page["Results"][0]["Id"]);
        var work = Unique("work");
        Post("api/weChatUser/updateWeChatUser", new { Id = id, Name = name, PhoneNumber = "13600000000", UserType = 4, WorkUserId = work });
        Assert.Equal(4, (int)Get("api/weChatUser/getWeChatUserById/" + id)["UserType"]);
        Post("api/weChatUser/updateIsInBlackList", new { Id = id, IsInBlackList = true });
        Assert.True((bool)Get("api/weChatUser/getWeChatUserById/" + id)["IsInBlackList"]);
        // An enterprise WeChat user id binds to one WeChat user only.
        var (_, _, other) = Session(Unique("w"));
        Refused(HttpMethod.Post, "api/weChatUser/updateWeChatUser", new { Id = other, Name = "x", PhoneNumber = "1", WorkUserId = work });
        var auth = Weixin("api/Weixin/work/authorization?code=" + work, "");
        Assert.True((bool)auth["IsRegisted"]);
        Assert.Equal(id, (int)auth["WeChatUserId"]);
        Assert.False((bool)Weixin("api/Weixin/work/authorization?code=" + Unique("n"), "")["IsRegisted"]);
        Post("api/weChatUser/deleteWeChatUser/" + id);
        Refused(HttpMethod.Post, "api/weChatUser/deleteWeChatUser/" + id);
    }

    [Fact]
    public void WeChatPermissionsAreTheCompaniesAUserMayActFor()
    {
        var names = new[] { Unique("co"), Unique("co") };
        foreach (var n in names)
            Post("api/companys/add", new { Name = n });
        var ids = Get("api/companys/weChatPermissions").AsArray().Where(c => names.Contains((string)c["Name"])).Select(c => (int)c["Id"]).ToArray();
        var name = Unique("p");
        var (token, _, id) = Session(name);
        Put("api/weChats/", new { Id = id, CompanyIds = ids });
        Assert.Equal(ids.OrderBy(i => i), Get("api/weChats/" + id)["CompanyIds"].AsArray().Select(i => (int)i));
        Assert.Contains(names[0], (string)Post("api/weChats/pagination", new { Name = name })["Results"][0]["CompanyNames"]);
        Assert.Equal(2, Weixin("api/Weixin/open/login", token)["CompanyIds"].AsArray().Count);
        // An unknown company is refused and the stored list stays.
        Refused(HttpMethod.Put, "api/weChats/", new { Id = id, CompanyIds = new[] { ids[0], -1 } });
        Assert.Equal(2, Get("api/weChats/" + id)["CompanyIds"].AsArray().Count);
    }

    /// <summary>The template with rows written into its sheet as inline strings.</summary>
    private static ByteArrayContent Workbook(params string[][] rows)
    {
        var stream = new MemoryStream();
        stream.Write(Bytes(HttpMethod.Get, "api/webAccountConfig/downloadTemplate"));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open()))
                xml = reader.ReadToEnd();
            var data = string.Concat(rows.Select((r, i) => $"<row r=\"{i + 2}\">" + string.Concat(r.Select((v, j) =>
                $"<c r=\"{(char)('A' + j)}{i + 2}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>"));
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            writer.Write(xml.Replace("</sheetData>", data + "</sheetData>"));
        }
        return new ByteArrayContent(stream.ToArray());
    }

    private static HttpStatusCode Import(ByteArrayContent file, string fileName = "a.xlsx")
    {
        var form = new MultipartFormDataContent { { new StringContent(fileName), "FileName" }, { file, "File", fileName } };
        return Send(HttpMethod.Post, "api/webAccountConfig/import", content: form).Status;
    }

    [Fact]
    public void WebAccountsAddUpdateDeleteImportAndExport()
    {
        var account = Unique("acc");
        Post("api/webAccountConfig/addWebAccountConfig", new { Account = account, Name = "王五", CompanyName = "甲" });
        Refused(HttpMethod.Post, "api/webAccountConfig/addWebAccountConfig", new { Account = account });
        var id = (int)Post("api/webAccountConfig/getWebAccountConfigByPage", new { Account = account })["Results"][0]["Id"];
        Post("api/webAccountConfig/updateWebAccountConfig", new { Id = id, Account = account, Name = "王六" });
        Assert.Equal("王六", (string)Post("api/webAccountConfig/getWebAccountConfigById/" + id)["Name"]);
        var (a, b) = (Unique("imp"), Unique("imp"));
        Assert.Equal(HttpStatusCode.NoContent, Import(Workbook(new[] { a, "甲", "1", "公司A", "" }, new[] { b, "乙" })));
        Assert.Equal("公司A", (string)Post("api/webAccountConfig/getWebAccountConfigByPage", new { Account = a })["Results"][0]["CompanyName"]);
        // Nothing is added when a row repeats an account.
        var c = Unique("imp");
        Assert.Equal(HttpStatusCode.BadRequest, Import(Workbook(new[] { c }, new[] { a })));
        Assert.Equal(0, (int)Post("api/webAccountConfig/getWebAccountConfigByPage", new { Account = c })["TotalCount"]);
        var export = Bytes(HttpMethod.Get, "api/webAccountConfig/exportInfo");
        using (var zip = new ZipArchive(new MemoryStream(export)))
        using (var reader = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()))
            Assert.Contains(b, reader.ReadToEnd());
        Post("api/webAccountConfig/deleteWebAccountConfig/" + id);
        Refused(HttpMethod.Post, "api/webAccountConfig/deleteWebAccountConfig/" + id);
    }

    [Fact(Skip = "WeChatController is built once step 6's IFaceLibraryLogic is in main")]
    public void PhotosAreStoredCompressedAndReadBack()
    {
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAbElEQVR4nA3JQQEAMAgDMZSgpEqqhOepQAlKqmjLN1VFFypcTLHFFSmqmm7UuJlmm2vSP0QLCYsRK05EP0wbGZsxa87EP4YeNHiYYYcbMj+WXrR4mWWXW7I/jj50+JhjjztyP0IHBYcJGy4kPLAsVIExyOP/AAAAAElFTkSuQmCC");
        string Upload(int type, byte[] data)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(data), "bytes", "p.png" } };
            return (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=" + type, content: form, token: "");
        }
        var face = Upload(2, png);
        var signature = Upload(1, png);
        Assert.EndsWith(".jpg", face);
        Assert.EndsWith(".png", signature);
        var one = Convert.FromBase64String((string)Ok(HttpMethod.Get, "api/erp/photo/download?fileName=" + Uri.EscapeDataString(face), token: ""));
        Assert.Equal(0xFF, one[0]);
        var all = Ok(HttpMethod.Post, "api/erp/photo/download/all", new[] { face, signature }, "").AsArray();
        Assert.Equal(Convert.ToBase64String(one), (string)all[0]);
        Assert.Equal(0x89, Convert.FromBase64String((string)all[1])[0]);
    }
}

/*
 * Checks the service's base features end to end: the home and help pages, the sample values
 * routes, login and tokens, users, roles, functions and the menus they yield, the error and
 * operation logs, dictionaries and the drop-down lists. Calls go through the shared Api helpers.
 * Tests pass an empty or wrong token to see routes refuse with 401, and Login gives the token of
 * another user. Several tests chain AddRole and AddFunction, which add a row and then find its
 * string id by paging on the name.
 */
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class SystemTests
{
    /// <summary>
    /// Fetches a page as text with a client of its own that sends no token, and blocks on the
    /// result.
    /// </summary>
    private static string Text(string path)
    {
        using var client = new HttpClient { BaseAddress = new Uri(BaseUrl) };
        return client.GetStringAsync(path).Result;
    }

    [Fact]
    public void HomePageAndHelpPagesShowTheRoutes()
    {
        Assert.Contains("Home Page", Text("/"));
        var help = Text("/Help");
        // The help index links each route to its own page and lists route templates with their
        // parameters.
        Assert.Contains("href=\"/Help/Api/POST-api-login\"", help);
        Assert.Contains("GET api/dictionarys/{dictId}", help);
        // The login route's page shows its method, its path and the LoginCommand type.
        var api = Text("/Help/Api/POST-api-login");
        Assert.Contains("POST api/login", api);
        Assert.Contains("LoginCommand", api);
    }

    [Fact]
    public void ValuesAnswerWithATokenAndRefuseWithout()
    {
        Assert.Equal("value2", (string)Get("api/values")[1]);
        Assert.Equal("value", (string)Get("api/values/5"));
        Post("api/values", "a");
        Put("api/values/5", "b");
        Delete("api/values/5");
        // Both an empty and a wrong token are refused with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "api/values", token: "").Status);
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "api/values", token: "wrong").Status);
    }

    [Fact]
    public void LoginVerifyAndLogout()
    {
        // A wrong password is a bad request rather than a 401.
        Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/login", new { LoginName = "admin", Password = "bad" }, "").Status);
        var token = Login("admin", "Admin@123");
        // verification and logout take the token in the body and are sent with an empty header
        // token.
        var user = Ok(HttpMethod.Post, "api/verification", new { Token = token }, "");
        Assert.Equal("admin", (string)user["LoginName"]);
        Ok(HttpMethod.Post, "api/logout", new { Token = token }, "");
        // After logout the same token is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "api/menus/", token: token).Status);
    }

    /// <summary>
    /// Adds a role and returns the string id of the first result when paging on the name; the name
    /// must be fresh for that result to be this role.
    /// </summary>
    private static string AddRole(string name)
    {
        Post("api/roles/", new { Name = name, Remark = "r" });
        return (string)Post("api/roles/pagination", new { Name = name })["Results"][0]["Id"];
    }

    /// <summary>
    /// Same pattern for functions: the Url is built from the name, and a null parentId adds a
    /// function with no parent.
    /// </summary>
    private static string AddFunction(string name, string parentId = null)
    {
        Post("api/functions/", new { Name = name, ParentId = parentId, Url = "/" + name, Sort = 1 });
        return (string)Post("api/functions/pagination", new { Name = name })["Results"][0]["Id"];
    }

    [Fact]
    public void UsersAreAddedPagedUpdatedAndDeleted()
    {
        var login = Unique("u");
        Post("api/users/", new { LoginName = login, UserName = "甲", Password = "p1" });
        // A second user with the same login name is refused with the message 登录名已存在, and an empty
        // login name is refused too.
        Assert.Equal("登录名已存在", Refused(HttpMethod.Post, "api/users/", new { LoginName = login, Password = "p" }));
        Refused(HttpMethod.Post, "api/users/", new { LoginName = "", Password = "p" });
        // Paging on the fresh login finds exactly one user, and the page accepts RoleIds as the
        // sort.
        var page = Post("api/users/pagination", new { LoginName = login, PageNumber = 1, PerPageResults = 5, OrderProperty = "RoleIds" });
        Assert.Equal(1, (int)page["TotalCount"]);
        var id = (string)page["Results"][0]["Id"];
        var role = AddRole(Unique("r"));
        // The update sets the role list, which reads back as RoleIds.
        Put("api/users/", new { Id = id, LoginName = login, UserName = "乙", IsEnabled = true, RoleIds = new[] { role } });
        var user = Get("api/users/" + id);
        Assert.Equal("乙", (string)user["UserName"]);
        Assert.Equal(role, (string)user["RoleIds"][0]);
        // A wrong old password is refused; the right one changes the password, and logging in with
        // the new one checks the change.
        Refused(HttpMethod.Put, "api/users/updatePassword/", new { UserId = id, OldPassword = "bad", NewPassword = "p2" });
        Put("api/users/updatePassword/", new { UserId = id, OldPassword = "p1", NewPassword = "p2" });
        Login(login, "p2");
        Delete("api/users/" + id);
        // A deleted user reads back as null, and deleting again is refused.
        Assert.Null(Get("api/users/" + id));
        Refused(HttpMethod.Delete, "api/users/" + id);
    }

    [Fact]
    public void RolesAndTheirFunctions()
    {
        var name = Unique("r");
        var id = AddRole(name);
        // A role name already taken, or an empty one, is refused.
        Refused(HttpMethod.Post, "api/roles/", new { Name = name });
        Refused(HttpMethod.Post, "api/roles/", new { Name = "" });
        Put("api/roles/", new { Id = id, Name = name + "x", Remark = "changed" });
        Assert.Equal("changed", (string)Get("api/roles/" + id)["Remark"]);
        Assert.Contains(Get("api/roles/user").AsArray(), r => (string)r["Id"] == id);
        var function = AddFunction(Unique("f"));
        // Granting a function to the role is read back through the role's functions route.
        Post("api/roles/functions/", new { RoleId = id, FunctionIds = new[] { function } });
        Assert.Equal(function, (string)Get($"api/roles/{id}/functions/")["FunctionIds"][0]);
        Delete("api/roles/" + id);
        Assert.Null(Get("api/roles/" + id));
    }

    [Fact]
    public void FunctionsAreAddedPagedUpdatedAndDeleted()
    {
        var parent = AddFunction(Unique("f"));
        var child = AddFunction(Unique("f"), parent);
        // A parent that doesn't exist is refused with 上级功能不存在.
        Assert.Equal("上级功能不存在", Refused(HttpMethod.Post, "api/functions/", new { Name = "x", ParentId = "none" }));
        var page = Post("api/functions/pagination", new { ParentId = parent, OrderProperty = "Name" });
        // Paging on ParentId lists the child.
        Assert.Equal(child, (string)page["Results"][0]["Id"]);
        Put("api/functions/", new { Id = child, Name = "改名", ParentId = parent, Sort = 3 });
        Assert.Equal("改名", (string)Get("api/functions/" + child)["Name"]);
        // A parent that still has a child can't be deleted; once the child is gone it can.
        Refused(HttpMethod.Delete, "api/functions/" + parent);
        Delete("api/functions/" + child);
        Delete("api/functions/" + parent);
        Assert.Null(Get("api/functions/" + parent));
    }

    [Fact]
    public void MenusAreTheFunctionsThatTheUsersRolesGrant()
    {
        var parent = AddFunction(Unique("m"));
        var child = AddFunction(Unique("m"), parent);
        // A third function the role doesn't grant, which must not show among the menus.
        AddFunction(Unique("m"));
        var role = AddRole(Unique("r"));
        Post("api/roles/functions/", new { RoleId = role, FunctionIds = new[] { parent, child } });
        var login = Unique("u");
        Post("api/users/", new { LoginName = login, Password = "p", RoleIds = new[] { role } });
        // The menus are asked for with the new user's own token, not the admin's.
        var menus = Ok(HttpMethod.Get, "api/menus/", token: Login(login, "p")).AsArray();
        Assert.Single(menus);
        Assert.Equal(parent, (string)menus[0]["Id"]);
        // The granted parent is the single top menu, and the granted child sits under it.
        Assert.Equal(child, (string)menus[0]["Children"][0]["Id"]);
    }

    [Fact]
    public void LogsHoldTheErrorsThatExecuteCaught()
    {
        // A login with an unknown name fails, and the test expects it to leave an ERROR entry.
        Refused(HttpMethod.Post, "api/login", new { LoginName = Unique("nobody"), Password = "x" });
        Assert.Contains("ERROR", Get("api/logs/level").AsArray().Select(l => (string)l));
        // The log page is filtered on level and message, so its count takes in at least that
        // entry.
        var page = Post("api/logs/pagination", new { Level = "ERROR", Message = "用户名或密码错误", PerPageResults = 1 });
        Assert.True((int)page["TotalCount"] >= 1);
        Assert.Equal("ERROR", (string)page["Results"][0]["Level"]);
    }

    [Fact]
    public void OperationLogPagesTheCommandsCarriedOut()
    {
        var name = Unique("r");
        AddRole(name);
        // The role add is logged under AddRoleCommand with admin as operator; the test looks
        // through up to 50 entries for one whose content holds the new name.
        var page = Post("api/operationLog/queryLogByPage", new { CommandName = "AddRoleCommand", Operator = "admin", PerPageResults = 50 });
        Assert.Contains(page["Results"].AsArray(), e => ((string)e["Content"]).Contains(name));
    }

    [Fact]
    public void DictionaryTypesAndItems()
    {
        var type = Unique("T");
        // Creating a type also adds its first item, with code 1.
        Post("api/dictionarys/newType/", new { DictType = type, TypeName = "类型", TypeRemark = "备注", Code = "1", Name = "一" });
        // A type that already exists is refused.
        Refused(HttpMethod.Post, "api/dictionarys/newType/", new { DictType = type, TypeName = "类型", Code = "1", Name = "一" });
        Post("api/dictionarys/", new { DictType = type, Code = "2", Name = "二", Sort = 2 });
        // A duplicate code within a type is refused with 字典编码已存在, and a type that doesn't exist
        // can't take items.
        Assert.Equal("字典编码已存在", Refused(HttpMethod.Post, "api/dictionarys/", new { DictType = type, Code = "2", Name = "x" }));
        Refused(HttpMethod.Post, "api/dictionarys/", new { DictType = Unique("none"), Code = "1", Name = "x" });
        Assert.Contains(Get("api/dictionarys/dictTypes/").AsArray(), t => (string)t["Type"] == type);
        Assert.Equal("备注", (string)Get("api/dictionarys/dictRemark/" + type));
        var items = Get("api/dictionarys/type/" + type).AsArray();
        // The type holds both items, in the order 1 then 2.
        Assert.Equal(new[] { "1", "2" }, items.Select(i => (string)i["Code"]));
        var id = (int)items[1]["Id"];
        // The update answers true.
        Assert.True((bool)Put("api/dictionarys/", new { Id = id, Code = "2", Name = "贰", Sort = 2 }));
        Assert.Equal("贰", (string)Get("api/dictionarys/" + id)["Name"]);
        Assert.Equal(2, (int)Post("api/dictionarys/pagination", new { DictType = type })["TotalCount"]);
        Delete("api/dictionarys/" + id);
        Refused(HttpMethod.Delete, "api/dictionarys/" + id);
        // Deleting again is refused, and one item is left.
        Assert.Single(Get("api/dictionarys/type/" + type).AsArray());
    }

    [Fact]
    public void DropDownListsFromEnumsAndDictionaries()
    {
        var withAll = Get("api/dropDown/weChatUserType/true").AsArray();
        // With true the list starts with an extra 全部 entry before the real ones, so the false list
        // is one shorter.
        Assert.Equal("全部", (string)withAll[0]["Name"]);
        Assert.Equal("司机", (string)withAll[1]["Name"]);
        Assert.Equal(withAll.Count - 1, Get("api/dropDown/weChatUserType/false").AsArray().Count);
        foreach (var path in new[] { "faceEquipmentType", "entranceAndExit", "connectionType", "verificationStatus/false", "weighbridgeType/false",
                     "faceSendStatus/false", "reviewStatus/false", "attendanceType/false", "dataSource/false" })
            Assert.NotEmpty(Get("api/dropDown/" + path).AsArray());
        foreach (var code in new[] { "5", "6", "7" })
            Send(HttpMethod.Post, "api/dictionarys/", new { DictType = "EntryGate", Code = code, Name = "门" + code });
        var gates = Get("api/dropDown/belongingGate").AsArray().Select(g => (string)g["Id"]).ToList();
        Assert.Contains("5", gates);
        var single = Get("api/dropDown/singleBelongingGate").AsArray().Select(g => (string)g["Id"]).ToList();
        // The single list is the gate list without codes 5 and 6, in the same order.
        Assert.Equal(gates.Where(g => g != "5" && g != "6"), single);
        var lane = Unique("L");
        Post("api/dictionarys/", new { DictType = "LaneType", Code = lane, Name = "车道" });
        Assert.Contains(Get("api/dropDown/laneType").AsArray(), x => (string)x["Id"] == lane);
        // Only checks that the lane direction list comes back as an array.
        Assert.NotNull(Get("api/dropDown/laneDirection").AsArray());
        foreach (var path in new[] { "weighbridgeLocation/true", "weighEquipmentType/true", "laneEquipmentType/true",
                     "serialPort/true", "baudRate/true", "dataBit/true", "checks/true", "entryType/true" })
            Assert.Equal("全部", (string)Get("api/dropDown/" + path)[0]["Name"]);
    }
}

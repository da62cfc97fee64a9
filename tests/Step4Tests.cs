using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step4Tests
{
    private const string Squad = "api/squadCenter/";

    private static int Weighbridge() => (int)Post("api/weighbridgeManagement/add", new { Name = Unique("磅"), RemoteHostAddress = "weighbridge.local", Port = 502 });

    /// <summary>A registered mini-program user (step 3's sign-in stand-in answers the code).</summary>
    private static (int Id, string Name) WeChatUser()
    {
        var (name, code) = (Unique("助手"), Unique("c"));
        var (_, token) = Send(HttpMethod.Post, "api/Weixin/open/auth?code=" + code, new { }, "");
        var user = Ok(HttpMethod.Post, "api/Weixin/open/registed", new { Name = name, PhoneNumber = "138" + code[1..9], UserType = 1 }, (string)token);
        return ((int)user["Id"], name);
    }

    private static (int Id, string Plate) ShippingList(int weChatUserId, int weighbridgeId, int type = 2)
    {
        var plate = Unique("粤B");
        var id = (int)Post($"{Squad}addShippingList/{weChatUserId}", new
        {
            PlateNo = plate, DriverName = "司机", WeighbridgeId = weighbridgeId, WeighingType = type,
            PurchaseCaseNumber = "CG2021001", ProductCode = "M001", ProductName = "铁矿石", DistinguishingCode = "A1"
        });
        return (id, plate);
    }

    private static JsonNode Weigh(int id, decimal weight, string time = null) =>
        Post(Squad + "manualWeighing", new { ShippingListId = id, Weight = weight, WeighingTime = time });

    private static int[] Queue(int weighbridgeId) =>
        Get($"{Squad}getQueueOrderByWeighbridgeId?weighbridgeId={weighbridgeId}").AsArray().Select(x => (int)x["ShippingListId"]).ToArray();

    [Fact]
    public void AddShippingListJoinsTheQueue()
    {
        var (user, b) = (WeChatUser().Id, Weighbridge());
        var (first, plate) = ShippingList(user, b);
        var second = ShippingList(user, b).Id;
        Assert.Equal(new[] { first, second }, Queue(b));
        Assert.Equal(new[] { 1, 2 }, Get($"{Squad}getQueueOrderByWeighbridgeId?weighbridgeId={b}").AsArray().Select(x => (int)x["QueueOrder"]));
        Refused(HttpMethod.Post, $"{Squad}addShippingList/{user}", new { PlateNo = plate, WeighbridgeId = b, WeighingType = 2 });
        Refused(HttpMethod.Post, $"{Squad}addShippingList/0", new { PlateNo = Unique("粤C"), WeighbridgeId = b, WeighingType = 2 });
        Refused(HttpMethod.Post, $"{Squad}addShippingList/{user}", new { PlateNo = Unique("粤C"), WeighbridgeId = 0, WeighingType = 2 });
    }

    [Fact]
    public void ManualWeighingTwiceGivesTheNetWeightAndLeavesTheQueue()
    {
        var b = Weighbridge();
        var id = ShippingList(WeChatUser().Id, b).Id;
        Refused(HttpMethod.Post, Squad + "manualWeighing", new { ShippingListId = id, Weight = 0 });
        Assert.Equal(1, (int)Weigh(id, 30000, "2026-01-02T08:00:00")["WeighingTimes"]);
        var result = Weigh(id, 12000.5m, "2026-01-02T09:00:00");
        Assert.Equal(17999.5m, (decimal)result["NetWeight"]);
        Assert.Equal(3, (int)result["Status"]);
        Assert.Empty(Queue(b));
        Refused(HttpMethod.Post, Squad + "manualWeighing", new { ShippingListId = id, Weight = 1 });
        Assert.Equal(12000.5m, (decimal)Get($"{Squad}queryWeightRecordByShippingListAndTime?shippingListId={id}&weighingTime=2026-01-02T09:00:00"));
        Assert.Null(Get($"{Squad}queryWeightRecordByShippingListAndTime?shippingListId={id}&weighingTime=2026-01-02T10:00:00"));
    }

    [Fact]
    public void WeighbridgeStateAndChangeOfScale()
    {
        var (user, a, b) = (WeChatUser().Id, Weighbridge(), Weighbridge());
        var (x, y) = (ShippingList(user, a).Id, ShippingList(user, a).Id);
        Post(Squad + "changeWeighbridgeUsingStatus", new { WeighbridgeId = b, IsUsing = false });
        Refused(HttpMethod.Post, Squad + "changeScale", new { WeighbridgeId = a, TargetWeighbridgeId = b });
        Post(Squad + "changeWeighbridgeUsingStatus", new { WeighbridgeId = b, IsUsing = true });
        Post($"{Squad}ignoreRaster/{a}");
        Post($"{Squad}forceGetWeight/{b}");
        Refused(HttpMethod.Post, $"{Squad}forceGetWeight/0");
        Post(Squad + "changeScale", new { WeighbridgeId = a, TargetWeighbridgeId = b });
        Assert.Equal(new[] { x, y }, Queue(b));
        var all = Get(Squad + "queryAllWeighbridge").AsArray();
        var (wa, wb) = (all.Single(w => (int)w["Id"] == a), all.Single(w => (int)w["Id"] == b));
        Assert.Equal("IgnoreRaster", (string)wa["PendingRequest"]);
        Assert.Equal(("ForceGetWeight", 2, true), ((string)wb["PendingRequest"], (int)wb["QueueCount"], (bool)wb["IsUsing"]));
        var change = Post(Squad + "queryWeighbridgeForChange", new { WeighbridgeId = a }).AsArray().Select(w => (int)w["Id"]).ToList();
        Assert.Contains(b, change);
        Assert.DoesNotContain(a, change);
    }

    [Fact]
    public void WeChatUserLookups()
    {
        var ((user, name), b) = (WeChatUser(), Weighbridge());
        var (id, plate) = ShippingList(user, b);
        Assert.Contains(Get(Squad + "queryWeChatUser").AsArray(), u => (int)u["Id"] == user);
        Assert.Equal(user, (int)Get($"{Squad}fuzzySearchWeChatUser?name={name}").AsArray().Single()["Id"]);
        Assert.Equal(id, (int)Get($"{Squad}queryManualWeighingInfo?weChatUserId={user}")["ShippingLists"][0]["Id"]);
        var byPlate = Get($"{Squad}queryManualWeighingInfoByPlate?plateNo={Uri.EscapeDataString(plate)}");
        Assert.Equal((user, id), ((int)byPlate["WeChatUserId"], (int)byPlate["ShippingLists"][0]["Id"]));
        Refused(HttpMethod.Get, $"{Squad}queryManualWeighingInfo?weChatUserId=0");
        var setting = Get("api/weighingSetting/getWeighbridgeSettingByType/1");
        var ids = (setting?["WeighbridgeIds"]?.AsArray().Select(i => (int)i) ?? []).Append(b).ToArray();
        Post("api/weighingSetting/setting", new { Type = 1, WeighbridgeIds = ids });
        var types = Get($"{Squad}queryWeighbridgeTypeForAddWeighbridgeApplication?weChatUserId={user}&weighbridgeId={b}");
        Assert.Equal("1", (string)types["WeighbridgeTypes"].AsArray().Single()["Id"]);
        Assert.Equal(plate, (string)types["PlateNos"][0]);
    }

    [Fact]
    public void ShippingListReads()
    {
        var b = Weighbridge();
        var (id, plate) = ShippingList(WeChatUser().Id, b);
        var list = Get($"{Squad}queryShippingListById/{id}");
        Assert.Equal((plate, "采购", "待一次称重"), ((string)list["PlateNo"], (string)list["WeighingTypeName"], (string)list["StatusName"]));
        Assert.Equal(id, (int)Get($"{Squad}queryAllWeighbridge/{b}?plateNo={Uri.EscapeDataString(plate)}")["Id"]);
        Assert.Equal(id, (int)Get($"api/weighingDataModify/queryShippingListById/{id}")["Id"]);
        Assert.Equal(id, (int)Get($"api/WeighingDataModify_ErpN/queryShippingListById/{id}")["Id"]);
        Refused(HttpMethod.Get, $"{Squad}queryShippingListById/0");
        foreach (var path in new[] { "api/weighingDataModify/getShippingListByPage", "api/WeighingDataModify_ErpN/getShippingListByPage", "api/owner/pagination" })
        {
            var page = Post(path, new { PlateNo = plate, Status = 1, OrderProperty = "PlateNo desc; --" });
            Assert.Equal(id, (int)page["Results"].AsArray().Single()["Id"]);
            Assert.Equal(0, (int)Post(path, new { PlateNo = plate, Status = 3 })["TotalCount"]);
        }
    }

    [Fact]
    public void ModifyAndInvalidateWeighingData()
    {
        var b = Weighbridge();
        var (id, other) = (ShippingList(WeChatUser().Id, b).Id, ShippingList(WeChatUser().Id, b).Id);
        Weigh(id, 30000);
        Weigh(id, 10000);
        Post("api/weighingDataModify/modifyWeighingData", new { ShippingListId = id, FirstWeight = 31000, SecondWeight = 10500, Remark = "复核" });
        Assert.Equal(20500m, (decimal)Get($"api/weighingDataModify/queryShippingListById/{id}")["NetWeight"]);
        Post("api/WeighingDataModify_ErpN/modifyWeighingData", new { ShippingListId = id, FirstWeight = 31000 });
        var list = Get($"{Squad}queryShippingListById/{id}");
        Assert.Equal((2, null), ((int)list["Status"], (decimal?)list["NetWeight"]));
        Refused(HttpMethod.Post, "api/weighingDataModify/modifyWeighingData", new { ShippingListId = id, SecondWeight = 1 });
        Post($"api/weighingDataModify/invalidWeighingData/{id}");
        Post($"api/WeighingDataModify_ErpN/invalidWeighingData/{other}");
        Assert.Equal(4, (int)Get($"{Squad}queryShippingListById/{id}")["Status"]);
        Assert.Empty(Queue(b));
        Refused(HttpMethod.Post, $"api/weighingDataModify/invalidWeighingData/{id}");
        Refused(HttpMethod.Post, "api/weighingDataModify/modifyWeighingData", new { ShippingListId = id, FirstWeight = 1 });
    }

    [Fact]
    public void ErpLookups()
    {
        foreach (var path in new[] { Squad, "api/weighingDataModify/" })
            Assert.Equal(new[] { "M001", "M002" }, Get(path + "erpProductInfos?purchaseCaseNumber=CG2021001").AsArray().Select(p => (string)p["ProductCode"]));
        Assert.Empty(Get(Squad + "erpProductInfos?purchaseCaseNumber=none").AsArray());
        Assert.Equal("YL-K01-A1", (string)Get(Squad + "getProductStoreroom?productCode=M001&remarkCode=A1")["StockLabel"]);
    }
}

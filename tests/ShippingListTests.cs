/*
 * Drives the weighing flow of the service: shipping lists joining a weighbridge queue, manual
 * weighings, moving a queue between weighbridges, lookups of WeChat users and lists, and changes
 * to weighing data through the two modify routes. Helpers create each fixture fresh: a
 * weighbridge, a WeChat user inserted straight into the database with Sql, and a shipping list
 * joining the two. Queue reads a weighbridge's queue back as (list id, order) pairs that the tests
 * compare exactly. Lists are often created inside one expression, so their queue order follows
 * C#'s left-to-right evaluation.
 */
namespace NordeFen.UnattendedWeighing.Tests;

public class ShippingListTests
{
    private const string Squad = "api/squadCenter/", Modify = "api/weighingDataModify/", ErpN = "api/WeighingDataModify_ErpN/";

    private static int Weighbridge() => (int)Post("api/weighbridgeManagement/add", new { Name = Unique("磅") });

    /// <summary>
    /// The user is written with a parameterised insert, then its id is found by searching the name,
    /// which must match only this user for Single to pass.
    /// </summary>
    private static int WeChatUser()
    {
        var name = Unique("助手");
        Sql("insert into WeChatUser (Name, CreateTime) values (@name, now())", ("@name", name));
        return (int)Get(Squad + "fuzzySearchWeChatUser?name=" + name).AsArray().Single()["Id"];
    }

    /// <summary>
    /// Creates a list of weighing type 2 for the given user on the given weighbridge and returns
    /// its id with its fresh plate.
    /// </summary>
    private static (int Id, string Plate) ShippingList(int weChatUserId, int weighbridgeId)
    {
        var plate = Unique("粤B");
        return ((int)Post($"{Squad}addShippingList/{weChatUserId}", new { PlateNo = plate, WeighbridgeId = weighbridgeId, WeighingType = 2 }), plate);
    }

    private static JsonNode Weigh(int id, decimal weight, string time) =>
        Post(Squad + "manualWeighing", new { ShippingListId = id, Weight = weight, WeighingTime = time });

    /// <summary>
    /// Pairs keep the order the service returns them in, so comparing with an array checks queue
    /// order as well as membership.
    /// </summary>
    private static (int, int)[] Queue(int weighbridgeId) => Get(Squad + "getQueueOrderByWeighbridgeId?weighbridgeId=" + weighbridgeId)
        .AsArray().Select(x => ((int)x["ShippingListId"], (int)x["QueueOrder"])).ToArray();

    [Fact]
    public void AddShippingListJoinsTheQueue()
    {
        var (user, b) = (WeChatUser(), Weighbridge());
        var (first, plate) = ShippingList(user, b);
        // Arguments run left to right: the first pair is built, then the second list is added, and
        // only then is Queue read, so it sees both lists, ordered 1 and 2.
        Assert.Equal(new[] { (first, 1), (ShippingList(user, b).Id, 2) }, Queue(b));
        // A plate that already has a list, and a WeChat user id of 0, are both refused.
        Refused(HttpMethod.Post, $"{Squad}addShippingList/{user}", new { PlateNo = plate, WeighbridgeId = b, WeighingType = 2 });
        Refused(HttpMethod.Post, $"{Squad}addShippingList/0", new { PlateNo = Unique("粤C"), WeighbridgeId = b, WeighingType = 2 });
    }

    [Fact]
    public void ManualWeighingTwiceGivesTheNetWeightAndLeavesTheQueue()
    {
        var b = Weighbridge();
        var id = ShippingList(WeChatUser(), b).Id;
        // A zero weight is refused and leaves the list unweighed, so the next weighing still
        // counts as the first.
        Refused(HttpMethod.Post, Squad + "manualWeighing", new { ShippingListId = id, Weight = 0 });
        Assert.Equal(1, (int)Weigh(id, 30000, "2026-01-02T08:00:00")["WeighingTimes"]);
        var result = Weigh(id, 12000.5m, "2026-01-02T09:00:00");
        // The net weight is the first weight less the second, 30000 - 12000.5 = 17999.5; the list
        // reaches status 3 and leaves the queue.
        Assert.Equal((17999.5m, 3), ((decimal)result["NetWeight"], (int)result["Status"]));
        Assert.Empty(Queue(b));
        // A third weighing of a finished list is refused.
        Refused(HttpMethod.Post, Squad + "manualWeighing", new { ShippingListId = id, Weight = 1 });
        // The weight stored for the second weighing is found by its time.
        Assert.Equal(12000.5m, (decimal)Get($"{Squad}queryWeightRecordByShippingListAndTime?shippingListId={id}&weighingTime=2026-01-02T09:00:00"));
    }

    [Fact]
    public void WeighbridgeStateAndChangeOfScale()
    {
        var (user, a, b) = (WeChatUser(), Weighbridge(), Weighbridge());
        // x is created before y, so x stands first in a's queue.
        var (x, y) = (ShippingList(user, a).Id, ShippingList(user, a).Id);
        Post(Squad + "changeWeighbridgeUsingStatus", new { WeighbridgeId = b, IsUsing = false });
        // Changing scale to a weighbridge that is not in use is refused; b is put back in use
        // before the real change below.
        Refused(HttpMethod.Post, Squad + "changeScale", new { WeighbridgeId = a, TargetWeighbridgeId = b });
        Post(Squad + "changeWeighbridgeUsingStatus", new { WeighbridgeId = b, IsUsing = true });
        Post($"{Squad}ignoreRaster/{a}");
        Post($"{Squad}forceGetWeight/{b}");
        // Forcing a weight on weighbridge 0 is refused.
        Refused(HttpMethod.Post, $"{Squad}forceGetWeight/0");
        Post(Squad + "changeScale", new { WeighbridgeId = a, TargetWeighbridgeId = b });
        // The whole queue of a moves to b with its order kept.
        Assert.Equal(new[] { (x, 1), (y, 2) }, Queue(b));
        var all = Get(Squad + "queryAllWeighbridge").AsArray();
        JsonNode W(int id) => all.Single(w => (int)w["Id"] == id);
        // Each weighbridge shows the request made on it, and b now counts the two moved lists.
        Assert.Equal(("IgnoreRaster", "ForceGetWeight", 2), ((string)W(a)["PendingRequest"], (string)W(b)["PendingRequest"], (int)W(b)["QueueCount"]));
        var change = Post(Squad + "queryWeighbridgeForChange", new { WeighbridgeId = a }).AsArray().Select(w => (int)w["Id"]).ToList();
        // The change targets for a include b but not a itself.
        Assert.True(change.Contains(b) && !change.Contains(a));
        var z = ShippingList(user, a).Id;
        // Weighing z on b instead of its own weighbridge puts it at the end of b's queue, after
        // the moved lists.
        Post(Squad + "manualWeighing", new { ShippingListId = z, Weight = 25000, WeighbridgeId = b });
        Assert.Equal(new[] { (x, 1), (y, 2), (z, 3) }, Queue(b));
    }

    [Fact]
    public void WeChatUserLookups()
    {
        var (user, b) = (WeChatUser(), Weighbridge());
        var (id, plate) = ShippingList(user, b);
        Assert.Contains(Get(Squad + "queryWeChatUser").AsArray(), u => (int)u["Id"] == user);
        Assert.Equal(id, (int)Get($"{Squad}queryManualWeighingInfo?weChatUserId={user}")["ShippingLists"][0]["Id"]);
        var byPlate = Get($"{Squad}queryManualWeighingInfoByPlate?plateNo={Uri.EscapeDataString(plate)}");
        Assert.Equal((user, id), ((int)byPlate["WeChatUserId"], (int)byPlate["ShippingLists"][0]["Id"]));
        Refused(HttpMethod.Get, $"{Squad}queryManualWeighingInfo?weChatUserId=0");
        // Reads the weighbridges already set for type 1, or none when there is no such setting,
        // and appends b, so the setting below keeps the earlier ones.
        var ids = Get("api/weighingSetting/getWeighbridgeSettingByType/1")?["WeighbridgeIds"]?.AsArray().Select(i => (int)i) ?? [];
        Post("api/weighingSetting/setting", new { Type = 1, WeighbridgeIds = ids.Append(b).ToArray() });
        var types = Get($"{Squad}queryWeighbridgeTypeForAddWeighbridgeApplication?weChatUserId={user}&weighbridgeId={b}");
        // b is set only under type 1, so a single weighbridge type comes back, along with the
        // user's plate.
        Assert.Equal(("1", plate), ((string)types["WeighbridgeTypes"].AsArray().Single()["Id"], (string)types["PlateNos"][0]));
    }

    [Fact]
    public void ShippingListReads()
    {
        var b = Weighbridge();
        var (id, plate) = ShippingList(WeChatUser(), b);
        var list = Get($"{Squad}queryShippingListById/{id}");
        // A fresh list of type 2 reads back with these names for its type and its status.
        Assert.Equal((plate, "采购", "待一次称重"), ((string)list["PlateNo"], (string)list["WeighingTypeName"], (string)list["StatusName"]));
        Assert.Equal(id, (int)Get($"{Squad}queryAllWeighbridge/{b}?plateNo={Uri.EscapeDataString(plate)}")["Id"]);
        // Both modify routes read the same list by id.
        foreach (var path in new[] { Modify, ErpN })
            Assert.Equal(id, (int)Get($"{path}queryShippingListById/{id}")["Id"]);
        Refused(HttpMethod.Get, $"{Squad}queryShippingListById/0");
        foreach (var path in new[] { Modify + "getShippingListByPage", ErpN + "getShippingListByPage", "api/owner/pagination" })
        {
            // Status 1 matches the new list, and the sort value with text after the column still
            // yields just this one result; status 3 matches nothing for a list not yet weighed.
            Assert.Equal(id, (int)Post(path, new { PlateNo = plate, Status = 1, OrderProperty = "PlateNo desc; --" })["Results"].AsArray().Single()["Id"]);
            Assert.Equal(0, (int)Post(path, new { PlateNo = plate, Status = 3, OrderProperty = "StatusName" })["TotalCount"]);
        }
    }

    [Fact]
    public void ModifyAndInvalidateWeighingData()
    {
        var b = Weighbridge();
        var (id, other) = (ShippingList(WeChatUser(), b).Id, ShippingList(WeChatUser(), b).Id);
        Post(Modify + "modifyWeighingData", new { ShippingListId = id, FirstWeight = 31000, SecondWeight = 10500, Remark = "复核" });
        // The net weight is recomputed from the two weights, 31000 - 10500 = 20500.
        Assert.Equal(20500m, (decimal)Get($"{Modify}queryShippingListById/{id}")["NetWeight"]);
        Post(ErpN + "modifyWeighingData", new { ShippingListId = id, FirstWeight = 31000 });
        var list = Get($"{Squad}queryShippingListById/{id}");
        // A modify through ErpN with only the first weight clears the second: the list goes back
        // to status 2 with no net weight.
        Assert.Equal((2, null), ((int)list["Status"], (decimal?)list["NetWeight"]));
        // A modify that then carries only a second weight is refused.
        Refused(HttpMethod.Post, Modify + "modifyWeighingData", new { ShippingListId = id, SecondWeight = 1 });
        Post($"{Modify}invalidWeighingData/{id}");
        Post($"{ErpN}invalidWeighingData/{other}");
        Assert.Equal(4, (int)Get($"{Squad}queryShippingListById/{id}")["Status"]);
        // Both lists leave the queue, whichever route invalidated them, so it ends up empty.
        Assert.Empty(Queue(b));
        // A list already invalidated can't be invalidated again.
        Refused(HttpMethod.Post, $"{Modify}invalidWeighingData/{id}");
    }

    [Fact]
    public void ErpLookups()
    {
        foreach (var path in new[] { Squad, Modify })
            Assert.Equal(new[] { "M001", "M002" }, Get(path + "erpProductInfos?purchaseCaseNumber=CG2021001").AsArray().Select(p => (string)p["ProductCode"]));
        Assert.Equal("YL-K01-A1", (string)Get(Squad + "getProductStoreroom?productCode=M001&remarkCode=A1")["StockLabel"]);
    }
}

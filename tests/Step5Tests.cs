using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

/// <summary>ERP look-ups and write-backs, enterprise WeChat departments, weighing reports and statistics.</summary>
public class Step5Tests
{
    private const string Erp = "api/erp/", Report = "api/weighingReportQuery/", Stats = "api/reportStatistics/", Ent = "api/EnterpriseWeChat/";

    private static string[] Values(JsonNode list, string name) => list.AsArray().Select(x => (string)x[name]).ToArray();
    private static string Q(string text) => Uri.EscapeDataString(text);

    /// <summary>A completed shipping list of a plate that has ship papers in the ERP stand-in.</summary>
    private static (int Id, string AggregateRootId) Weighed(string plate, decimal first, decimal second)
    {
        var weighbridge = (int)Post("api/weighbridgeManagement/add", new { Name = Unique("磅"), RemoteHostAddress = "weighbridge.local", Port = 502 });
        var code = Unique("c");
        var (_, token) = Send(HttpMethod.Post, "api/Weixin/open/auth?code=" + code, new { }, "");
        var user = (int)Ok(HttpMethod.Post, "api/Weixin/open/registed", new { Name = Unique("司机"), PhoneNumber = "139" + code[1..9], UserType = 1 }, (string)token)["Id"];
        var id = (int)Post($"api/squadCenter/addShippingList/{user}", new
        {
            PlateNo = plate, WeighbridgeId = weighbridge, WeighingType = 3, PurchaseCaseNumber = "HT2021001", ProductCode = "P1001",
            ProductName = "不锈钢卷", DistinguishingCode = "C01"
        });
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterConfirm?shippingListId={id}");
        foreach (var weight in new[] { first, second })
            Post("api/squadCenter/manualWeighing", new { ShippingListId = id, Weight = weight });
        return (id, (string)Get($"{Report}queryShippingListById/{id}")["AggregateRootId"]);
    }

    [Fact]
    public void ErpLookUps()
    {
        var units = Values(Get(Erp + "units"), "DeptNo");
        Assert.Contains("121", units);
        Assert.DoesNotContain("1", units);
        Assert.Equal(new[] { "12", "121", "122" }, Values(Get(Erp + "fuzzySearchUnits?searchInput=" + Q("销售")), "DeptNo"));
        Assert.Empty(Get(Erp + "fuzzySearchUnits?searchInput=" + Q("无此部门")).AsArray());
        var papers = Get(Erp + "getShipPapers?carNo=" + Q("粤A00003"));
        Assert.Equal(new[] { "SP2021030502", "SP2021030501" }, Values(papers, "No"));
        Assert.Equal(2, papers[1]["Products"].AsArray().Count);
        Assert.Empty(Get(Erp + "getShipPapers?carNo=" + Q("粤Z99999")).AsArray());
        Assert.Equal(new[] { "SP2021030601", "SP2021030501" }, Values(Get(Erp + "getShipPapersByNos?shipPaperNoJsonStr=" + Q("[\"SP2021030501\",\"SP2021030601\"]")), "No"));
        Assert.Equal(4, Get(Erp + "getAllDistinguishingCode").AsArray().Count);
        Assert.Equal("钢卷类", (string)Get(Erp + "getDistinguishingCodeByItemCode?itemCode=C01")["CodeName"]);
        Assert.Equal(new[] { "W01", "W02" }, Values(Get(Erp + "getDistinguishingCode?searchInput=" + Q("确认")), "CodeItem"));
        Assert.Equal(3, Get(Erp + "getAllPlant").AsArray().Count);
        Assert.Equal(new[] { "PL01", "PL02" }, Values(Get(Erp + "getPlant?searchInput=" + Q("冷轧")), "PlantCode"));
        Assert.Equal("PL02", (string)Get(Erp + "productPlant?productNo=P1001&remarkCode=S02")["PlantCode"]);
        Assert.Equal(3, Get(Erp + "getContainers").AsArray().Count);
        Assert.Equal(new[] { "BX02" }, Values(Get(Erp + "getContainersByFuzzySearch?searchInput=BX&plantSaleCode=S01&purchaseCaseNumber=HT2021002"), "ContainerCode"));
        Assert.Equal(new[] { "P1001", "P1002" }, Values(Get(Erp + "allProducts?productNo=P1&productName="), "ProductNo"));
        Assert.Equal(new[] { "P2001" }, Values(Get(Erp + "fuzzyQueryAllProducts?searchText=" + Q("铁")), "ProductNo"));
        Assert.Equal("粤A00003", (string)Get(Erp + "testSp")["CarNo"]);
    }

    [Fact]
    public void ConfirmLinksShipPapersAndWritesBack()
    {
        var (id, root) = Weighed("粤B12345", 20000, 80000);
        Get($"{Erp}writeBackAfterConfirm?shippingListId={id}");
        var list = Get($"{Report}queryShippingListById/{id}");
        Assert.Equal(60000m, (decimal)list["ErpNetWeight"]);
        Assert.Equal("钢卷类", (string)list["DistinguishingCodeName"]);
        var papers = Get($"{Report}getShipPaperByShippingListId/{id}");
        Assert.Equal("深圳客户丙", (string)papers.AsArray().Single()["CutomerName"]);
        Assert.Equal(new[] { "TB0001", "TB0002" }, Values(Get($"{Erp}transportationBills?shippingListId={id}"), "BillNo"));
        Assert.Equal(new[] { "TB0001", "TB0002" }, Values(Get($"{Report}getTransportation?id={id}"), "BillNo"));

        Get($"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={root}&type=1");
        Get($"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={root}&type=2");
        Get($"{Erp}syncErpWeightScale?aggregateRootId={root}");
        Post($"{Report}rewriteWeighingDataToErp/{id}");
        list = Get($"{Report}queryShippingListById/{id}");
        Assert.NotNull(list["DeliverConfirmTime"]);
        Assert.NotNull(list["ReceiveConfirmTime"]);
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={root}&type=3");
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={Guid.NewGuid()}&type=1");
        Refused(HttpMethod.Get, $"{Erp}transportationBills?shippingListId=0");
        Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, $"{Report}rewriteWeighingDataToErp/0").Status);
    }

    [Fact]
    public void ReportsAndStatistics()
    {
        var (id, _) = Weighed("粤A00003", 15000, 45000);
        Get($"{Erp}writeBackAfterConfirm?shippingListId={id}");
        var page = Post(Report + "getShippingListByPage", new { PlateNo = "粤A00003", PerPageResults = 100 });
        Assert.Equal("钢卷类", (string)page["Results"].AsArray().First(x => (int)x["Id"] == id)["DistinguishingCodeName"]);
        Assert.Equal(0, (int)Post(Report + "getShippingListByPage", new { PlateNo = Unique("无") })["TotalCount"]);
        Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(Bytes(HttpMethod.Post, Report + "exportShippingList", new { PlateNo = "粤A00003" }), 0, 2));

        Assert.Equal(new[] { "今日", "本周", "本月", "本年" }, Values(Post(Stats + "quickReport"), "Name"));
        var over = Post(Stats + "overweightStatistics", new { }).AsArray().Single(x => (int)x["ShippingListId"] == id);
        Assert.Equal(45500m - 30000m, (decimal)over["DiffWeight"]);
        Assert.Empty(Post(Stats + "overweightStatistics", new { StartTime = "2000-01-01", EndTime = "2000-01-02" }).AsArray());
        Assert.Contains("SP2021030501", Values(Post(Stats + "shipPaperStatistics", new { }), "ShipPaperNo"));
        Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(Bytes(HttpMethod.Post, Stats + "exportShipPaper", new { }), 0, 2));
        var all = Get(Stats + "getAllWeighbridgeList/true");
        Assert.Equal("全部", (string)all[0]["Name"]);
        Assert.Equal(all.AsArray().Count - 1, Get(Stats + "getAllWeighbridgeList/false").AsArray().Count);
    }

    [Fact]
    public void BillSignaturePhoto()
    {
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        var name = (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=1", content: new MultipartFormDataContent { { new ByteArrayContent(png), "bytes", "sign.png" } });
        Assert.False(string.IsNullOrEmpty((string)Get($"{Report}getBillSignaturePhoto?photoName={Q(name)}")["Picture"]));
        Assert.Contains("none.png", Refused(HttpMethod.Get, $"{Report}getBillSignaturePhoto?photoName=signature/none.png"));
        Refused(HttpMethod.Get, $"{Report}getBillSignaturePhoto?photoName=");
    }

    [Fact]
    public void EnterpriseWeChatUsersAndDepartments()
    {
        var (a, b) = (Unique("ew"), Unique("ew"));
        Post(Ent + "update", new { Id = -1, UserId = a, Name = "甲", DeptNo = "121" });
        Post(Ent + "update", new { Id = -1, UserId = b, Name = "乙", DeptNo = "21" });
        var id = (int)Post(Ent + "pagination", new { Name = "甲", CompanyName = "华南", PerPageResults = 100 })["Results"].AsArray().Single(x => (string)x["UserId"] == a)["Id"];
        Assert.DoesNotContain(b, Values(Post(Ent + "pagination", new { CompanyName = "华南", PerPageResults = 100 })["Results"], "UserId"));
        Assert.Equal(0, (int)Post(Ent + "pagination", new { CompanyName = "无此单位" })["TotalCount"]);
        Post(Ent + "update", new { Id = id, UserId = a, Name = "甲二", DeptNo = "122" });
        Assert.Equal("甲二", (string)Post(Ent + "pagination", new { Name = "甲二", PerPageResults = 100 })["Results"].AsArray().Single(x => (string)x["UserId"] == a)["Name"]);
        Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, Ent + "update", new { Id = -1, UserId = b, Name = "丙" }).Status);

        Post(Ent + "updateDepartment", new { Id = id, List = new[] { "12", "121", "35" } });
        Post(Ent + "updateDepartment", new { Id = id, List = new[] { "121", "351" } });
        var power = Post($"{Ent}departments/{id}");
        Assert.Equal(new[] { "121", "351" }, power["list"].AsArray().Select(x => (string)x));
        var tree = power["Tree"].AsArray();
        Assert.Equal(new[] { "1", "2", "35" }, Values(tree, "key"));
        var sales = tree[0]["children"].AsArray().Single(x => (string)x["key"] == "12");
        Assert.False((bool)sales["selected"]);
        Assert.True((bool)sales["children"].AsArray().Single(x => (string)x["key"] == "121")["selected"]);
        Assert.True((bool)tree[2]["children"][0]["selected"]);
    }
}

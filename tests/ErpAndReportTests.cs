/*
 * Exercises the ERP look-ups, the confirm-and-write-back flow of a weighed shipping list, weighing
 * reports and statistics, bill signature photos, and enterprise WeChat users with their
 * departments. Weighed seeds WeChat user 32, creates a weighbridge and a shipping list on plate
 * 粤B12345, records two manual weights and confirms it, and each test that calls it adds one more
 * list on that plate. The ERP assertions fix the exact values and, where arrays are compared, the
 * order that the service must return for the given codes and search words.
 */
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

/// <summary>ERP look-ups and write-backs, enterprise WeChat departments, weighing reports and statistics.</summary>
public class ErpAndReportTests
{
    private const string Erp = "api/erp/", Report = "api/weighingReportQuery/", Stats = "api/reportStatistics/", Ent = "api/EnterpriseWeChat/";

    /// <summary>
    /// Fails unless the node is a JSON array; every element must have the named field as a string.
    /// </summary>
    private static string[] Values(JsonNode list, string name) => list.AsArray().Select(x => (string)x[name]).ToArray();
    private static string[] Erps(string query, string name) => Values(Get(Erp + query), name);
    /// <summary>
    /// An xlsx file is a zip archive, and a zip file begins with the bytes "PK", so the first two
    /// bytes are enough to recognise one.
    /// </summary>
    private static bool IsXlsx(string path, object body) => Bytes(HttpMethod.Post, path, body)[..2].SequenceEqual("PK"u8.ToArray());

    /// <summary>A shipping list of WeChat user 32, weighed and confirmed, of a plate that has ship papers in the ERP stand-in.</summary>
    private static (int Id, string AggregateRootId) Weighed(string plate, decimal first, decimal second)
    {
        // "insert ignore" leaves an existing row 32 alone, so the helper can run in every test and
        // on every run.
        Sql("insert ignore into WeChatUser (Id, Name, CreateTime) values (32, '微信用户32', now())");
        var weighbridge = (int)Post("api/weighbridgeManagement/add", new { Name = Unique("磅") });
        var id = (int)Post("api/squadCenter/addShippingList/32", new { PlateNo = plate, WeighbridgeId = weighbridge, WeighingType = 3, DistinguishingCode = "C01" });
        // Writing back before any weight is recorded must be refused with a 400.
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterConfirm?shippingListId={id}");
        // Two manual weighings, in the order given; after the second the list can be written back.
        foreach (var weight in new[] { first, second })
            Post("api/squadCenter/manualWeighing", new { ShippingListId = id, Weight = weight });
        Get($"{Erp}writeBackAfterConfirm?shippingListId={id}");
        // The aggregate root id is read back from the report, because the later write-back routes
        // take it rather than the numeric id.
        return (id, (string)Get($"{Report}queryShippingListById/{id}")["AggregateRootId"]);
    }

    [Fact]
    public void ErpLookUps()
    {
        var units = Erps("units", "DeptNo");
        Assert.Contains("121", units);
        // Department 121 is listed but 1 is not; 1 turns up later as a root key of the department
        // tree.
        Assert.DoesNotContain("1", units);
        Assert.Equal(new[] { "12", "121", "122" }, Erps("fuzzySearchUnits?searchInput=销售", "DeptNo"));
        var papers = Get(Erp + "getShipPapers?carNo=粤A00003");
        // Both ship papers for plate 粤A00003 come back, 0502 ahead of 0501, and the second has two
        // products.
        Assert.Equal(new[] { "SP2021030502", "SP2021030501" }, Values(papers, "No"));
        Assert.Equal(2, papers[1]["Products"].AsArray().Count);
        // The papers come back as 0601 then 0501, not in the order the JSON array asked for them.
        Assert.Equal(new[] { "SP2021030601", "SP2021030501" }, Erps("getShipPapersByNos?shipPaperNoJsonStr=" + Uri.EscapeDataString("[\"SP2021030501\",\"SP2021030601\"]"), "No"));
        Assert.Equal(new[] { "C01", "W01" }, Erps("getAllDistinguishingCode", "CodeItem"));
        Assert.Equal("钢卷类", (string)Get(Erp + "getDistinguishingCodeByItemCode?itemCode=C01")["CodeName"]);
        Assert.Equal(new[] { "W01" }, Erps("getDistinguishingCode?searchInput=确认", "CodeItem"));
        Assert.Equal(new[] { "PL01", "PL02" }, Erps("getAllPlant", "PlantCode"));
        Assert.Equal(new[] { "PL02" }, Erps("getPlant?searchInput=316", "PlantCode"));
        // The plant depends on both the product number and the remark code: P1001 with S02 gives
        // PL02.
        Assert.Equal("PL02", (string)Get(Erp + "productPlant?productNo=P1001&remarkCode=S02")["PlantCode"]);
        Assert.Equal(3, Get(Erp + "getContainers").AsArray().Count);
        Assert.Equal(new[] { "BX02" }, Erps("getContainersByFuzzySearch?searchInput=BX&plantSaleCode=S01&purchaseCaseNumber=HT2021002", "ContainerCode"));
        Assert.Equal(new[] { "P1001" }, Erps("allProducts?productNo=P1&productName=", "ProductNo"));
        Assert.Equal(new[] { "P2001" }, Erps("fuzzyQueryAllProducts?searchText=铁", "ProductNo"));
        Assert.Equal("粤A00003", (string)Get(Erp + "testSp")["CarNo"]);
    }

    [Fact]
    public void ConfirmLinksShipPapersAndWritesBack()
    {
        var (id, root) = Weighed("粤B12345", 20000, 80000);
        // The net weight is the heavier weight less the lighter one: 80000 - 20000 = 60000.
        Assert.Equal(60000m, (decimal)Get($"{Report}queryShippingListById/{id}")["ErpNetWeight"]);
        Assert.Equal("深圳客户丙", (string)Get($"{Report}getShipPaperByShippingListId/{id}")[0]["CutomerName"]);
        Assert.Equal("TB0001", (string)Get($"{Erp}transportationBills?shippingListId={id}")[0]["BillNo"]);
        Assert.Equal("TB0001", (string)Get($"{Report}getTransportation?id={id}")[0]["BillNo"]);
        // Types 1 and 2 write back the deliver and the receive confirmation, which is why both
        // confirm times are set below; type 3 is refused.
        foreach (var type in new[] { 1, 2 })
            Get($"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={root}&type={type}");
        Get($"{Erp}syncErpWeightScale?aggregateRootId={root}");
        Post($"{Report}rewriteWeighingDataToErp/{id}");
        var list = Get($"{Report}queryShippingListById/{id}");
        Assert.NotNull(list["DeliverConfirmTime"]);
        Assert.NotNull(list["ReceiveConfirmTime"]);
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={root}&type=3");
        // An aggregate root id that matches no shipping list gives a 400, not a 404.
        Refused(HttpMethod.Get, $"{Erp}writeBackAfterDeliverAndReceive?shippingListAggregateRootId={Guid.NewGuid()}&type=1");
        // Rewriting shipping list 0 fails with 500 rather than the 400 that a refused input gives.
        Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, $"{Report}rewriteWeighingDataToErp/0").Status);
    }

    [Fact]
    public void ReportsAndStatistics()
    {
        // Net weight here is 80000 - 15000 = 65000, which the overweight check below compares
        // against 60000.
        var (id, _) = Weighed("粤B12345", 15000, 80000);
        var page = Post(Report + "getShippingListByPage", new { PlateNo = "粤B12345", PerPageResults = 100 });
        Assert.Equal("钢卷类", (string)page["Results"].AsArray().First(x => (int)x["Id"] == id)["DistinguishingCodeName"]);
        Assert.True(IsXlsx(Report + "exportShippingList", new { PlateNo = "粤B12345" }));
        Assert.Equal(new[] { "今日", "本周", "本月", "本年" }, Values(Post(Stats + "quickReport"), "Name"));
        // DiffWeight for the new list is its net of 65000 less 60000, that is 5000.
        Assert.Equal(65000m - 60000m, (decimal)Post(Stats + "overweightStatistics", new { }).AsArray().Single(x => (int)x["ShippingListId"] == id)["DiffWeight"]);
        // A range in the year 2000 holds no weighings, so the list is empty rather than an error.
        Assert.Empty(Post(Stats + "overweightStatistics", new { StartTime = "2000-01-01", EndTime = "2000-01-02" }).AsArray());
        Assert.Contains("SP2021030601", Values(Post(Stats + "shipPaperStatistics", new { }), "ShipPaperNo"));
        Assert.True(IsXlsx(Stats + "exportShipPaper", new { }));
        var all = Get(Stats + "getAllWeighbridgeList/true");
        Assert.Equal("全部", (string)all[0]["Name"]);
        // With true the list gets one extra entry, "全部", in front, so the false list is exactly
        // one shorter.
        Assert.Equal(all.AsArray().Count - 1, Get(Stats + "getAllWeighbridgeList/false").AsArray().Count);
    }

    [Fact]
    public void BillSignaturePhoto()
    {
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        // uploadType 1 files the bytes as a signature; the body is the stored name relative to the
        // file store, which the next call sends back escaped.
        var name = (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=1", content: new MultipartFormDataContent { { new ByteArrayContent(png), "bytes", "sign.png" } });
        Assert.NotEmpty((string)Get($"{Report}getBillSignaturePhoto?photoName={Uri.EscapeDataString(name)}")["Picture"]);
        // A name that names no stored file is refused with a message containing the name.
        Assert.Contains("none.png", Refused(HttpMethod.Get, $"{Report}getBillSignaturePhoto?photoName=signature/none.png"));
        // A name that climbs out of the store with ../ is refused the same way, its message naming
        // the file.
        Assert.Contains("Global.asax", Refused(HttpMethod.Get, $"{Report}getBillSignaturePhoto?photoName=../../Global.asax"));
        Refused(HttpMethod.Get, $"{Report}getBillSignaturePhoto?photoName=");
    }

    [Fact]
    public void EnterpriseWeChatUsersAndDepartments()
    {
        var (a, b) = (Unique("ew"), Unique("ew"));
        // Id -1 adds a new user; user a sits in department 121 and user b in 122.
        Post(Ent + "update", new { Id = -1, UserId = a, Name = "甲", DeptNo = "121" });
        Post(Ent + "update", new { Id = -1, UserId = b, Name = "乙", DeptNo = "122" });
        // Filtering by the company name "华南" finds a (department 121) but not b (department 122).
        var found = Post(Ent + "pagination", new { CompanyName = "华南", PerPageResults = 1000 })["Results"].AsArray();
        Assert.DoesNotContain(found, x => (string)x["UserId"] == b);
        var id = (int)found.Single(x => (string)x["UserId"] == a)["Id"];
        // Updating with the found Id renames a; no DeptNo is sent.
        Post(Ent + "update", new { Id = id, UserId = a, Name = "甲二" });
        Assert.Contains(a, Values(Post(Ent + "pagination", new { Name = "甲二", PerPageResults = 1000 })["Results"], "UserId"));
        // A second add with b's UserId fails with 500, not 400.
        Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, Ent + "update", new { Id = -1, UserId = b, Name = "丙" }).Status);

        Post(Ent + "updateDepartment", new { Id = id, List = new[] { "12", "121", "35" } });
        // The second call replaces the first list: 12 and 35 are dropped and 351 is added, as the
        // assertion below shows.
        Post(Ent + "updateDepartment", new { Id = id, List = new[] { "121", "351" } });
        var power = Post($"{Ent}departments/{id}");
        Assert.Equal(new[] { "121", "351" }, power["list"].AsArray().Select(x => (string)x));
        var tree = power["Tree"];
        // The tree has roots 1 and 35; under 1, department 12 is unselected while its child 121 is
        // selected, and under 35 the child (351) is selected.
        Assert.Equal(new[] { "1", "35" }, Values(tree, "key"));
        Assert.False((bool)tree[0]["children"][0]["selected"]);
        Assert.True((bool)tree[0]["children"][0]["children"][0]["selected"]);
        Assert.True((bool)tree[1]["children"][0]["selected"]);
    }
}

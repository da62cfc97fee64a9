using System.IO.Compression;
using System.Net;
using System.Text;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step2Tests
{
    private static JsonArray Items(JsonNode page) => page["Results"].AsArray();
    private static void No(string path, object body = null) => Refused(HttpMethod.Post, path, body);
    private static bool Has(JsonNode list, string name) => list.AsArray().Any(i => (string)i["Name"] == name);

    /// <summary>The import template with the rows added under its header, as inline strings.</summary>
    private static byte[] FilledTemplate(params string[][] rows)
    {
        var stream = new MemoryStream();
        stream.Write(Bytes(HttpMethod.Get, "api/companys/downloadTemplate"));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            var added = string.Concat(rows.Select((r, i) => $"<row r=\"{i + 2}\">" + string.Concat(r.Select((v, c) =>
                v == "" ? "" : $"<c r=\"{(char)('A' + c)}{i + 2}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>"));
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            writer.Write(xml.Replace("</row></sheetData>", "</row>" + added + "</sheetData>"));
        }
        return stream.ToArray();
    }

    private static (HttpStatusCode, JsonNode) Import(byte[] file) => Send(HttpMethod.Post, "api/companys/import", content: new MultipartFormDataContent
    {
        { new StringContent("companies.xlsx"), "FileName" },
        { new ByteArrayContent(file), "File", "companies.xlsx" }
    });

    private static JsonNode CompanyNamed(string name) => Items(Post("api/companys/pagination", new { Name = name })).SingleOrDefault();

    [Fact]
    public void CompanyAddUpdatePageGetDelete()
    {
        var name = Unique("单位");
        Post("api/companys/add", new { Name = name, Code = "C1", Contact = "张三" });
        No("api/companys/add", new { Code = "C2" });
        var id = (int)CompanyNamed(name)["Id"];
        Post("api/companys/update", new { Id = id, Name = name + "改", Code = "C1" });
        Assert.Equal(name + "改", (string)Get($"api/companys/{id}")["Name"]);
        Assert.True(Has(Get("api/companys/weChatPermissions"), name + "改"));
        Post($"api/companys/delete/{id}");
        No($"api/companys/delete/{id}");
    }

    [Fact]
    public void CompanyImportOfAFilledTemplateAddsItsRowsAndTheExportHasThem()
    {
        string a = Unique("导入"), b = Unique("导入");
        var (status, _) = Import(FilledTemplate(new[] { a, "I1", "李四", "139", "北路1号", "" }, new[] { b, "I2" }));
        Assert.Equal(HttpStatusCode.NoContent, status);
        Assert.Equal("北路1号", (string)CompanyNamed(a)["Address"]);
        Assert.Equal("I2", (string)CompanyNamed(b)["Code"]);
        using var zip = new ZipArchive(new MemoryStream(Bytes(HttpMethod.Get, "api/companys/exportInfo")));
        using var reader = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open());
        var strings = reader.ReadToEnd();
        Assert.Contains(a, strings);
    }

    [Fact]
    public void CompanyImportRefusesANonWorkbookAndARowWithoutAName()
    {
        var (status, body) = Import(Encoding.UTF8.GetBytes("not a workbook"));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains("Excel", (string)body["Message"]);
        var name = Unique("导入");
        (status, body) = Import(FilledTemplate(new[] { name, "X" }, new[] { "", "Y", "王五" }));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains("第3行", (string)body["Message"]);
        Assert.Null(CompanyNamed(name));
    }

    [Fact]
    public void AdmissionTimePeriods()
    {
        var id = (int)Post("api/admittanceSetting/add", new { StartTime = "07:30", EndTime = "09:00", Remark = "早" });
        var other = (int)Post("api/admittanceSetting/add", new { StartTime = "17:00", EndTime = "18:00" });
        No("api/admittanceSetting/add", new { StartTime = "18:00", EndTime = "08:00" });
        Post("api/admittanceSetting/update", new { Id = other, StartTime = "17:30", EndTime = "18:30", Remark = "晚" });
        Assert.Equal("17:30:00", (string)Get($"api/admittanceSetting/getAdmissionTimePeriodsById/{other}")["StartTime"]);
        var all = Get("api/admittanceSetting/getAllAdmissionTimePeriods").AsArray();
        Assert.Contains(all, p => (int)p["Id"] == id && (string)p["Remark"] == "早");
        Post($"api/admittanceSetting/delete/{id}");
    }

    [Fact]
    public void SystemParametersSavedAreRead()
    {
        var site = Unique("厂");
        Post("api/systemParameters/saveSystemParameters", new { SiteName = site, TareValidDays = 7, QueueCallCount = 3 });
        var saved = Get("api/systemParameters/getSystemParameters");
        Assert.Equal(site, (string)saved["SiteName"]);
        Assert.Equal(7, (int)saved["TareValidDays"]);
        Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/systemParameters/saveSystemParameters").Status);
    }

    private static int AddWeighbridge(string name) => (int)Post("api/weighbridgeManagement/add", new { Name = name, RemoteHostAddress = "weighbridge.local", Port = 502 });

    [Fact]
    public void WeighbridgeAddUpdatePageGetDelete()
    {
        var name = Unique("地磅");
        var id = AddWeighbridge(name);
        No("api/weighbridgeManagement/add", new { Code = "W" });
        Post("api/weighbridgeManagement/update", new { Id = id, Name = name, Code = "W9", ConnectionType = 1 });
        Assert.Equal("W9", (string)Get($"api/weighbridgeManagement/getWeighbridgeById/{id}")["Code"]);
        var page = Post("api/weighbridgeManagement/getWeighbridgeByPage", new { Name = name, PageNumber = 0, PerPageResults = 0 });
        Assert.Equal(1, (int)page["PageNumber"]);
        Assert.Equal(10, (int)page["PerPageResults"]);
        Assert.Equal(1, (int)Items(page)[0]["ConnectionType"]);
        Post($"api/weighbridgeManagement/delete/{id}");
        Assert.Equal(0, (int)Post("api/weighbridgeManagement/getWeighbridgeByPage", new { Name = name })["TotalCount"]);
    }

    [Fact]
    public void WeighbridgeEquipment()
    {
        int first = AddWeighbridge(Unique("地磅")), second = AddWeighbridge(Unique("地磅"));
        var camera = (int)Post("api/weighbridgeManagement/addEquipment", new { WeighbridgeId = first, Name = "摄像头", DeviceType = "Camera" });
        var led = (int)Post("api/weighbridgeManagement/addEquipment", new { WeighbridgeId = first, Name = "LED" });
        No("api/weighbridgeManagement/addEquipment", new { WeighbridgeId = 0, Name = "x" });
        Post("api/weighbridgeManagement/updateEquipment", new { Id = led, WeighbridgeId = second, Name = "LED2" });
        Assert.Equal(second, (int)Get($"api/weighbridgeManagement/getEquipmentById/{led}")["WeighbridgeId"]);
        var list = Get($"api/weighbridgeManagement/getEquipmentByWeighbridgeId/{first}").AsArray();
        Assert.Equal(camera, (int)list.Single()["Id"]);
        Post($"api/weighbridgeManagement/deleteEquipment/{camera}");
        Post($"api/weighbridgeManagement/delete/{second}");
        Assert.Empty(Get($"api/weighbridgeManagement/getEquipmentByWeighbridgeId/{second}").AsArray());
    }

    [Fact]
    public void WeighingSettingOfAType()
    {
        var b = Unique("地磅");
        int first = AddWeighbridge(Unique("地磅")), second = AddWeighbridge(b);
        Assert.True(Has(Get("api/weighingSetting/queryAllWeighbridge"), b));
        Post("api/weighingSetting/setting", new { Type = 3, WeighbridgeIds = new[] { first, second }, IsPrint = true, MaxWeight = 80 });
        No("api/weighingSetting/setting", new { Type = 3, WeighbridgeIds = new[] { first, 0 } });
        No("api/weighingSetting/setting", new { Type = 9 });
        var setting = Get("api/weighingSetting/getWeighbridgeSettingByType/3");
        Assert.True((bool)setting["IsPrint"]);
        Assert.Equal(new[] { first, second }, setting["WeighbridgeIds"].AsArray().Select(i => (int)i));
        Assert.Equal(3, Get("api/weighingSetting/getAllWeighbridgeTypeForSetting").AsArray().Count);
        var sale = Get("api/weighingSetting/getAllWeighbridgeTypeForSetting?type=3").AsArray().Single();
        Assert.True(Has(sale["Weighbridges"], b));
        Post($"api/weighbridgeManagement/delete/{second}");
        Assert.Equal(new[] { first }, Get("api/weighingSetting/getWeighbridgeSettingByType/3")["WeighbridgeIds"].AsArray().Select(i => (int)i));
    }

    [Fact]
    public void Printers()
    {
        var weighbridge = AddWeighbridge(Unique("地磅"));
        string name = Unique("打印机"), other = Unique("打印机");
        var id = (int)Post("api/printerManagement/add", new { Name = name, WeighbridgeId = weighbridge });
        var second = (int)Post("api/printerManagement/add", new { Name = other });
        No("api/printerManagement/add", new { Name = "x", WeighbridgeId = 0 });
        Post("api/printerManagement/update", new { Id = second, Name = other, Port = 9100 });
        Assert.Equal(9100, (int)Get($"api/printerManagement/getPrinterById/{second}")["Port"]);
        Assert.True(Has(Get("api/printerManagement/getAllPrinter"), other));
        var named = Get($"api/printerManagement/getAllPrinter?name={name}").AsArray();
        Assert.Equal(id, (int)named.Single()["Id"]);
        Post($"api/printerManagement/delete/{id}");
        No($"api/printerManagement/delete/{id}");
    }

    [Fact]
    public void RadiationProducts()
    {
        var name = Unique("废钢");
        Post("api/radiationProduct/addRadiationProduct", new { ProductCode = "P1", ProductName = name });
        Post("api/radiationProduct/addRadiationProduct", new { ProductCode = "P2", ProductName = name + "B" });
        No("api/radiationProduct/addRadiationProduct", new { ProductCode = "P3" });
        var page = Post("api/radiationProduct/getByPage", new { ProductName = name, PerPageResults = 1, PageNumber = 2, OrderProperty = "ProductCode" });
        Assert.Equal(2, (int)page["TotalCount"]);
        Assert.Equal("P2", (string)Items(page).Single()["ProductCode"]);
        var id = (int)Items(page).Single()["Id"];
        Post($"api/radiationProduct/removeRadiationProduct/{id}");
        Assert.Equal(1, (int)Post("api/radiationProduct/getByPage", new { ProductName = name })["TotalCount"]);
    }
}

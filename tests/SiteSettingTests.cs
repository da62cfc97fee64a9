/*
 * Covers the site settings of the service: companies with their spreadsheet import and export,
 * admission time periods, system parameters, weighbridges and their equipment, weighing settings
 * per type, printers and radiation products. Most tests add a row under a Unique name and check
 * through No that incomplete or dangling input is refused. They then read the change back and
 * delete twice, so the second delete is refused. Filled, Import and Text are internal, reachable
 * from other classes of the test assembly, and together build a workbook from a downloaded
 * template, upload it, and read the text of a downloaded one.
 */
using System.IO.Compression;
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class SiteSettingTests
{
    private const string Weighbridges = "api/weighbridgeManagement/", Settings = "api/weighingSetting/";
    private static JsonArray Items(JsonNode page) => page["Results"].AsArray();
    private static void No(string path, object body = null) => Refused(HttpMethod.Post, path, body);

    /// <summary>A downloaded template with rows added under its header, as inline strings ("" leaves a cell out).</summary>
    internal static byte[] Filled(string template, params string[][] rows)
    {
        var stream = new MemoryStream();
        // The template's bytes go into a writable stream that the update-mode archive rewrites in
        // place; leaveOpen keeps the stream for ToArray.
        stream.Write(Bytes(HttpMethod.Get, template));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            // Deleting and recreating the entry replaces its content whole.
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            // Rows are inserted just before the sheet data closes and are numbered from 2, after
            // the header; cell c gets the letter 'A' + c. An empty value writes no cell but still
            // takes its column, so new[] { "", "Y" } as the second row gives only cell B3.
            writer.Write(xml.Replace("</sheetData>", string.Concat(rows.Select((r, i) => $"<row r=\"{i + 2}\">" + string.Concat(r.Select((v, c) =>
                v == "" ? "" : $"<c r=\"{(char)('A' + c)}{i + 2}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>")) + "</sheetData>"));
        }
        // Read after the archive has been disposed, so the bytes include the central directory it
        // writes then.
        return stream.ToArray();
    }

    /// <summary>
    /// Uploads as multipart form data: a FileName text part and the file under File.
    /// </summary>
    internal static (HttpStatusCode Status, JsonNode Body) Import(string path, byte[] file) => Send(HttpMethod.Post, path,
        content: new MultipartFormDataContent { { new StringContent("a.xlsx"), "FileName" }, { new ByteArrayContent(file), "File", "a.xlsx" } });

    /// <summary>The shared strings (the text cells) of a downloaded workbook.</summary>
    internal static string Text(string path)
    {
        // Downloads with GET and opens the workbook from memory.
        using var zip = new ZipArchive(new MemoryStream(Bytes(HttpMethod.Get, path)));
        using var reader = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open());
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Null when no company has the name; SingleOrDefault throws if two match.
    /// </summary>
    private static JsonNode CompanyNamed(string name) => Items(Post("api/companys/pagination", new { Name = name })).SingleOrDefault();

    [Fact]
    public void Companies()
    {
        var name = Unique("单位");
        Post("api/companys/add", new { Name = name });
        // A company without a name is refused.
        No("api/companys/add", new { Code = "C2" });
        var id = (int)CompanyNamed(name)["Id"];
        Post("api/companys/update", new { Id = id, Name = name + "改" });
        Assert.Equal(name + "改", (string)Get($"api/companys/{id}")["Name"]);
        Post($"api/companys/delete/{id}");
        No($"api/companys/delete/{id}");
    }

    [Fact]
    public void CompanyImportAndExport()
    {
        string a = Unique("导入"), b = Unique("导入"), template = "api/companys/downloadTemplate";
        // Row 2 fills every column, while row 3 has only a name, which is enough for the import.
        Assert.Equal(HttpStatusCode.NoContent, Import("api/companys/import", Filled(template, new[] { a, "I1", "李四", "139", "北路1号" }, new[] { b })).Status);
        Assert.Equal("北路1号", (string)CompanyNamed(a)["Address"]);
        // The export lists the name-only company as well.
        Assert.Contains(b, Text("api/companys/exportInfo"));
        // A row without a name refuses the whole file.
        var c = Unique("导入");
        // Row 2 is valid and row 3 has no name; the message names sheet row 3, the second data
        // row.
        Assert.Contains("第3行", (string)Import("api/companys/import", Filled(template, new[] { c }, new[] { "", "Y" })).Body["Message"]);
        Assert.Null(CompanyNamed(c));
    }

    [Fact]
    public void AdmissionTimePeriods()
    {
        var id = (int)Post("api/admittanceSetting/add", new { StartTime = "07:30", EndTime = "09:00" });
        // A period that ends before it starts is refused.
        No("api/admittanceSetting/add", new { StartTime = "18:00", EndTime = "08:00" });
        Post("api/admittanceSetting/update", new { Id = id, StartTime = "17:30", EndTime = "18:30", Remark = "晚" });
        // Times read back with seconds, so 17:30 comes back as 17:30:00.
        Assert.Equal("17:30:00", (string)Get($"api/admittanceSetting/getAdmissionTimePeriodsById/{id}")["StartTime"]);
        Assert.Contains(Get("api/admittanceSetting/getAllAdmissionTimePeriods").AsArray(), p => (int)p["Id"] == id);
        Post($"api/admittanceSetting/delete/{id}");
    }

    [Fact]
    public void SystemParameters()
    {
        var site = Unique("厂");
        Post("api/systemParameters/saveSystemParameters", new { SiteName = site, TareValidDays = 7 });
        Assert.Equal(site, (string)Get("api/systemParameters/getSystemParameters")["SiteName"]);
        // A save with no body is a bad request.
        Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/systemParameters/saveSystemParameters").Status);
    }

    private static int AddWeighbridge() => (int)Post(Weighbridges + "add", new { Name = Unique("地磅") });

    [Fact]
    public void WeighbridgesAndTheirEquipment()
    {
        int id = AddWeighbridge(), other = AddWeighbridge();
        // A weighbridge without a name is refused.
        No(Weighbridges + "add", new { Code = "W" });
        var name = Unique("地磅");
        Post(Weighbridges + "update", new { Id = id, Name = name, Code = "W9", ConnectionType = 1 });
        Assert.Equal("W9", (string)Get(Weighbridges + $"getWeighbridgeById/{id}")["Code"]);
        // The page filtered on the new name shows the connection type that the update set.
        Assert.Equal(1, (int)Items(Post(Weighbridges + "getWeighbridgeByPage", new { Name = name }))[0]["ConnectionType"]);
        var camera = (int)Post(Weighbridges + "addEquipment", new { WeighbridgeId = id, Name = "摄像头" });
        var led = (int)Post(Weighbridges + "addEquipment", new { WeighbridgeId = id, Name = "LED" });
        No(Weighbridges + "addEquipment", new { WeighbridgeId = 0, Name = "x" });
        // Updating equipment can move it to another weighbridge.
        Post(Weighbridges + "updateEquipment", new { Id = led, WeighbridgeId = other, Name = "LED2" });
        Assert.Equal(other, (int)Get(Weighbridges + $"getEquipmentById/{led}")["WeighbridgeId"]);
        Post(Weighbridges + $"deleteEquipment/{camera}");
        // With the camera deleted and the LED moved away, id has no equipment left.
        Assert.Empty(Get(Weighbridges + $"getEquipmentByWeighbridgeId/{id}").AsArray());
        // A weighbridge goes with its equipment.
        Post(Weighbridges + $"delete/{other}");
        No(Weighbridges + $"delete/{other}");
        Assert.Empty(Get(Weighbridges + $"getEquipmentByWeighbridgeId/{other}").AsArray());
    }

    [Fact]
    public void WeighingSettingOfAType()
    {
        int first = AddWeighbridge(), second = AddWeighbridge();
        Assert.Contains(Get(Settings + "queryAllWeighbridge").AsArray(), w => (int)w["Id"] == second);
        Post(Settings + "setting", new { Type = 3, WeighbridgeIds = new[] { first, second }, IsPrint = true });
        // A setting naming weighbridge 0, or type 9, is refused, and the type 3 setting still
        // reads back with IsPrint set.
        No(Settings + "setting", new { Type = 3, WeighbridgeIds = new[] { first, 0 } });
        No(Settings + "setting", new { Type = 9 });
        Assert.True((bool)Get(Settings + "getWeighbridgeSettingByType/3")["IsPrint"]);
        Assert.Contains(Get(Settings + "getAllWeighbridgeTypeForSetting?type=3")[0]["Weighbridges"].AsArray(), w => (int)w["Id"] == second);
        // A deleted weighbridge leaves the setting.
        Post(Weighbridges + $"delete/{second}");
        // The compare is exact, so first must be the only id left.
        Assert.Equal(new[] { first }, Get(Settings + "getWeighbridgeSettingByType/3")["WeighbridgeIds"].AsArray().Select(i => (int)i));
    }

    [Fact]
    public void Printers()
    {
        var name = Unique("打印机");
        var id = (int)Post("api/printerManagement/add", new { Name = name, WeighbridgeId = AddWeighbridge() });
        // A printer on weighbridge 0 is refused.
        No("api/printerManagement/add", new { Name = "x", WeighbridgeId = 0 });
        Post("api/printerManagement/update", new { Id = id, Name = name, Port = 9100 });
        Assert.Equal(9100, (int)Get($"api/printerManagement/getPrinterById/{id}")["Port"]);
        // getAllPrinter filters on the name, and the fresh name puts this printer first.
        Assert.Equal(id, (int)Get($"api/printerManagement/getAllPrinter?name={name}")[0]["Id"]);
        Post($"api/printerManagement/delete/{id}");
        No($"api/printerManagement/delete/{id}");
    }

    [Fact]
    public void RadiationProducts()
    {
        var name = Unique("废钢");
        Post("api/radiationProduct/addRadiationProduct", new { ProductName = name });
        // A product without a name is refused.
        No("api/radiationProduct/addRadiationProduct", new { ProductCode = "P3" });
        var id = (int)Items(Post("api/radiationProduct/getByPage", new { ProductName = name }))[0]["Id"];
        Post($"api/radiationProduct/removeRadiationProduct/{id}");
        No($"api/radiationProduct/removeRadiationProduct/{id}");
    }
}

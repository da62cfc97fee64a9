using System.IO.Compression;
using System.Net;
using System.Text.RegularExpressions;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step7Tests
{
    private static JsonArray Items(JsonNode page) => page["Results"].AsArray();
    private static void No(string path, object body = null) => Refused(HttpMethod.Post, path, body);

    private static int AddLane(string name)
    {
        Post("api/laneManagement/add", new { Name = name });
        return (int)Items(Post("api/laneManagement/getLaneByPage", new { Name = name }))[0]["Id"];
    }

    private static JsonNode AddCompany()
    {
        var name = Unique("通道单位");
        Post("api/companys/add", new { Name = name });
        return Post("api/dropDown/companys").AsArray().Single(c => (string)c["Name"] == name);
    }

    private static JsonNode Plate(string list, string plateNo) =>
        Items(Post(list == "black" ? "api/laneBlackList/queryLaneBlackListByPage" : "api/laneWhiteList/getLaneWhiteListByPage", new { PlateNo = plateNo })).SingleOrDefault();

    [Fact]
    public void LaneAddUpdatePageGetDelete()
    {
        var name = Unique("通道");
        var id = AddLane(name);
        No("api/laneManagement/add", new { Name = name });
        Post("api/laneManagement/update", new { Id = id, Name = name + "改", Remark = "西门" });
        Assert.Equal("西门", (string)Post($"api/laneManagement/getLaneById/{id}")["Remark"]);
        Post($"api/laneManagement/delete/{id}");
        No($"api/laneManagement/delete/{id}");
        Assert.Null(Post($"api/laneManagement/getLaneById/{id}"));
    }

    [Fact]
    public void LaneEquipmentAddUpdateListGetDelete()
    {
        var lane = AddLane(Unique("通道"));
        var device = Unique("CAM");
        Post("api/laneManagement/addLaneEquipment", new { LaneId = lane, Name = "入口相机", DeviceId = device, Direction = 1 });
        Post("api/laneManagement/addLaneEquipment", new { LaneId = lane, Name = "出口相机", DeviceId = device + "b", Direction = 2 });
        No("api/laneManagement/addLaneEquipment", new { LaneId = lane, Name = "重复", DeviceId = device, Direction = 1 });
        No("api/laneManagement/addLaneEquipment", new { LaneId = -1, Name = "无通道", DeviceId = Unique("CAM"), Direction = 1 });
        var list = Post($"api/laneManagement/getLaneEquipmentList/{lane}").AsArray();
        Assert.Equal(new[] { "入口相机", "出口相机" }, list.Select(e => (string)e["Name"]));
        var id = (int)list[1]["Id"];
        Post("api/laneManagement/updateLaneEquipment", new { Id = id, LaneId = lane, Name = "出口相机2", DeviceId = device + "c", Direction = 2 });
        Assert.Equal(device + "c", (string)Post($"api/laneManagement/getLaneEquipmentById/{id}")["DeviceId"]);
        Assert.Equal(2, (int)Post($"api/laneManagement/getLaneById/{lane}")["EquipmentCount"]);
        Post($"api/laneManagement/deleteLaneEquipment/{id}");
        No($"api/laneManagement/deleteLaneEquipment/{id}");
        Post($"api/laneManagement/delete/{lane}");
        Assert.Empty(Post($"api/laneManagement/getLaneEquipmentList/{lane}").AsArray());
    }

    [Fact]
    public void FaceEquipmentBindListGetAndUnbind()
    {
        var lane = AddLane(Unique("通道"));
        var name = Unique("人脸机");
        Post("api/faceEquipment/add", new { DeviceId = Unique("FACE"), Name = name, EquipmentType = 2, EntranceAndExit = 1 });
        var id = int.Parse((string)Get("api/laneManagement/faceEquipmentList").AsArray().Single(e => (string)e["Name"] == name)["Id"]);
        Post("api/laneManagement/bindingFaceEquipment", new { LaneId = lane, FaceEquipmentId = id });
        Assert.Equal(name, (string)Post($"api/laneManagement/getLaneById/{lane}")["FaceEquipmentNames"]);
        Assert.Equal(lane, (int)Get($"api/laneManagement/getFaceEquipmentById/{id}")["LaneId"]);
        Post($"api/laneManagement/unbindFaceEquipment/{id}");
        Assert.Null(Get($"api/laneManagement/getFaceEquipmentById/{id}")["LaneId"]);
        Post("api/laneManagement/bindingFaceEquipment", new { LaneId = lane, FaceEquipmentId = id });
        Post($"api/laneManagement/delete/{lane}");
        Assert.Null(Get($"api/laneManagement/getFaceEquipmentById/{id}")["LaneId"]);
    }

    [Fact]
    public void BlackListAddUpdatePageGetDelete()
    {
        var plate = Unique("黑");
        Post("api/laneBlackList/addLaneBlackList", new { PlateNo = plate, Remark = "逃费" });
        No("api/laneBlackList/addLaneBlackList", new { PlateNo = plate });
        var id = (int)Plate("black", plate)["Id"];
        Post("api/laneBlackList/updateLaneBlackList", new { Id = id, PlateNo = plate + "改", Remark = "改" });
        Assert.Equal(plate + "改", (string)Get($"api/laneBlackList/getLaneBlackListById/{id}")["PlateNo"]);
        Post($"api/laneBlackList/deleteLaneBlackList/{id}");
        No($"api/laneBlackList/deleteLaneBlackList/{id}");
    }

    /// <summary>A registered WeChat user found by the white list's fuzzy search.</summary>
    private static int WeChatUser(string name)
    {
        var token = (string)Ok(HttpMethod.Post, "api/Weixin/open/auth?code=" + Unique("c"), new { }, "");
        Ok(HttpMethod.Post, "api/Weixin/open/registed", new { Name = name, PhoneNumber = "13900000000", UserType = 1 }, token);
        var found = Ok(HttpMethod.Get, "api/laneWhiteList/fuzzySearchWeChatUser?searchInput=" + Uri.EscapeDataString(name), token: "").AsArray();
        return (int)found.Single()["Id"];
    }

    [Fact]
    public void WhiteListAddUpdatePageGetDeleteWithCompaniesAndWeChatUsers()
    {
        var plate = Unique("白");
        var company = (int)AddCompany()["Id"];
        var driver = Unique("司机");
        Post("api/laneWhiteList/addLaneWhiteList", new { PlateNo = plate, CompanyId = company, WeChatUserId = WeChatUser(driver), StartTime = "2026-01-01", EndTime = "2026-12-31" });
        No("api/laneWhiteList/addLaneWhiteList", new { PlateNo = plate });
        No("api/laneWhiteList/addLaneWhiteList", new { PlateNo = Unique("白"), CompanyId = -1 });
        No("api/laneWhiteList/addLaneWhiteList", new { PlateNo = Unique("白"), WeChatUserId = -1 });
        No("api/laneWhiteList/addLaneWhiteList", new { PlateNo = Unique("白"), StartTime = "2026-02-01", EndTime = "2026-01-01" });
        var item = Items(Post("api/laneWhiteList/getLaneWhiteListByPage", new { CompanyId = company })).Single();
        Assert.Equal(driver, (string)item["WeChatUserName"]);
        var id = (int)item["Id"];
        Post("api/laneWhiteList/updateLaneWhiteList", new { Id = id, PlateNo = plate, Remark = "长期" });
        item = Post($"api/laneWhiteList/getLaneWhiteListById/{id}");
        Assert.Equal("长期", (string)item["Remark"]);
        Assert.Null(item["CompanyId"]);
        Post($"api/laneWhiteList/deleteLaneWhiteList/{id}");
        No($"api/laneWhiteList/deleteLaneWhiteList/{id}");
    }

    /// <summary>The record export with its sheet replaced by these rows.</summary>
    private static byte[] Workbook(params string[][] rows)
    {
        var stream = new MemoryStream();
        stream.Write(Bytes(HttpMethod.Post, "api/laneRecord/export", new { PlateNo = "-" }));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            var data = string.Concat(rows.Select((r, i) => $"<row r=\"{i + 1}\">" + string.Concat(r.Select((v, c) =>
                $"<c r=\"{(char)('A' + c)}{i + 1}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>"));
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            writer.Write(Regex.Replace(xml, "<sheetData>.*</sheetData>|<sheetData/>", "<sheetData>" + data + "</sheetData>"));
        }
        return stream.ToArray();
    }

    private static (HttpStatusCode Status, JsonNode Body) Import(byte[] file) => Send(HttpMethod.Post, "api/laneWhiteList/import",
        content: new MultipartFormDataContent { { new StringContent("w.xlsx"), "FileName" }, { new ByteArrayContent(file), "File", "w.xlsx" } });

    [Fact]
    public void WhiteListImportAddsRowsOrRefusesTheFile()
    {
        var company = (string)AddCompany()["Name"];
        var plate = Unique("导");
        string[] header = { "车牌号", "公司名称", "开始时间", "结束时间", "备注" };
        Assert.Equal(HttpStatusCode.NoContent, Import(Workbook(header, new[] { plate + "1", company, "2026-01-01", "2026-06-30", "导入" }, new[] { plate + "2", "", "", "", "" })).Status);
        Assert.Equal(company, (string)Plate("white", plate + "1")["CompanyName"]);
        Assert.NotNull(Plate("white", plate + "2"));
        var (status, body) = Import(Workbook(header, new[] { plate + "3", "" }, new[] { plate + "1", "" }));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains("第3行", (string)body["Message"]);
        Assert.Null(Plate("white", plate + "3"));
        Assert.Equal(HttpStatusCode.BadRequest, Import(new byte[] { 1, 2, 3 }).Status);
    }

    private static (HttpStatusCode Status, JsonNode Body) AddRecord(byte[] picture) => Send(HttpMethod.Post, "api/laneRecord/addLaneRecord", token: "",
        content: new MultipartFormDataContent { { new ByteArrayContent(picture), "file", "snap.jpg" } });

    [Fact]
    public void LaneRecordAddPagePictureAndExport()
    {
        var (status, _) = Send(HttpMethod.Post, "api/laneManagement/addLaneEquipment",
            new { LaneId = AddLane(Unique("通道")), Name = "抓拍相机", DeviceId = "88BE42B0-93EA-45B9-ADC7-22F63BEC844E", Direction = 1 });
        Assert.True(status == HttpStatusCode.NoContent || status == HttpStatusCode.BadRequest); // the device LaneRecordController names, or made by an earlier run
        var before = (int)Post("api/laneRecord/getLaneRecordByPage", new { PlateNo = "鄂A2M5S8" })["TotalCount"];
        var picture = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
        Assert.Equal(HttpStatusCode.NoContent, AddRecord(picture).Status);
        Assert.Equal(HttpStatusCode.BadRequest, AddRecord(new byte[0]).Status);
        var page = Post("api/laneRecord/getLaneRecordByPage", new { PlateNo = "鄂A2M5S8", OrderProperty = "Id", PerPageResults = 1, PageNumber = before + 1 });
        Assert.Equal(before + 1, (int)page["TotalCount"]);
        var pictures = Get($"api/laneRecord/getLaneRecordPicture/{(int)Items(page)[0]["Id"]}");
        Assert.Equal(Convert.ToBase64String(picture), (string)pictures["CameraPicture"]);
        Refused(HttpMethod.Get, "api/laneRecord/getLaneRecordPicture/-1");
        using var zip = new ZipArchive(new MemoryStream(Bytes(HttpMethod.Post, "api/laneRecord/export", new { PlateNo = "鄂A2M5S8" })));
        using var reader = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open());
        Assert.Contains("鄂A2M5S8", reader.ReadToEnd());
    }
}

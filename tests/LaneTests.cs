/*
 * Exercises the lane endpoints of the running service end to end: lanes with their cameras and
 * face devices, the plate blacklist and whitelist, the whitelist spreadsheet import and the lane
 * records. Each test builds its own rows under Unique names through the shared Api helpers. It
 * drives the endpoints in the order a user would and checks both the accepted calls and, through
 * No, the calls the service must refuse. The import tests take the record export as a workbook
 * skeleton, so the whitelist import is fed a workbook whose header comes from that export.
 */
using System.IO.Compression;
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class LaneTests
{
    private const string Lanes = "api/laneManagement/", BlackList = "api/laneBlackList/", WhiteList = "api/laneWhiteList/";
    private static JsonArray Items(JsonNode page) => page["Results"].AsArray();
    /// <summary>
    /// Posts and expects the service to refuse; the body is optional so routes that take only an id
    /// can pass none.
    /// </summary>
    private static void No(string path, object body = null) => Refused(HttpMethod.Post, path, body);

    /// <summary>
    /// Adds a lane, then finds its id by paging on the name and taking the first result, so the
    /// name must not match an older lane that the page would list first.
    /// </summary>
    private static int AddLane(string name)
    {
        Post(Lanes + "add", new { Name = name });
        return (int)Items(Post(Lanes + "getLaneByPage", new { Name = name }))[0]["Id"];
    }

    /// <summary>
    /// Adds a company under a fresh name and returns the name, which callers use both as a filter
    /// and as the value the whitelist shows.
    /// </summary>
    private static string AddCompany()
    {
        var name = Unique("通道单位");
        Post("api/companys/add", new { Name = name });
        return name;
    }

    /// <summary>
    /// Returns the only whitelist entry matching the filter, or null when there is none;
    /// SingleOrDefault throws if two match, so callers filter on a fresh plate or company.
    /// </summary>
    private static JsonNode WhitePlate(object filter) => Items(Post(WhiteList + "getLaneWhiteListByPage", filter)).SingleOrDefault();

    [Fact]
    public void LaneWithEquipmentAndFaceDeviceAddUpdateBindListGetDelete()
    {
        var name = Unique("通道");
        var lane = AddLane(name);
        // A second lane with the same name is refused.
        No(Lanes + "add", new { Name = name });
        Post(Lanes + "update", new { Id = lane, Name = name + "改", Remark = "西门" });
        var device = Unique("CAM");
        Post(Lanes + "addLaneEquipment", new { LaneId = lane, Name = "入口相机", DeviceId = device });
        // The second camera gets its own device id; reusing one is refused, as is a lane id that
        // doesn't exist.
        Post(Lanes + "addLaneEquipment", new { LaneId = lane, Name = "出口相机", DeviceId = device + "b", Direction = 2 });
        No(Lanes + "addLaneEquipment", new { LaneId = lane, Name = "重复", DeviceId = device });
        No(Lanes + "addLaneEquipment", new { LaneId = -1, Name = "无通道", DeviceId = Unique("CAM") });
        // Index 1 is the exit camera, so this relies on the list coming back in the order the
        // cameras were added.
        var id = (int)Post($"{Lanes}getLaneEquipmentList/{lane}")[1]["Id"];
        // The update gives the camera a third device id, and reading it back by id checks that the
        // change was stored.
        Post(Lanes + "updateLaneEquipment", new { Id = id, LaneId = lane, Name = "出口相机2", DeviceId = device + "c", Direction = 2 });
        Assert.Equal(device + "c", (string)Post($"{Lanes}getLaneEquipmentById/{id}")["DeviceId"]);
        Post($"{Lanes}deleteLaneEquipment/{id}");
        // Deleting the same camera a second time is refused.
        No($"{Lanes}deleteLaneEquipment/{id}");
        var face = Unique("人脸机");
        Post("api/faceEquipment/add", new { DeviceId = Unique("FACE"), Name = face, EquipmentType = 2, EntranceAndExit = 1 });
        // The face device list is read with GET and searched by the fresh name; its ids are
        // strings, unlike lane ids.
        var faceId = (string)Get(Lanes + "faceEquipmentList").AsArray().Single(e => (string)e["Name"] == face)["Id"];
        Post(Lanes + "bindingFaceEquipment", new { LaneId = lane, FaceEquipmentId = faceId });
        // Unbinding clears LaneId and binding again restores it, so both directions are checked.
        Post($"{Lanes}unbindFaceEquipment/{faceId}");
        Assert.Null(Get($"{Lanes}getFaceEquipmentById/{faceId}")["LaneId"]);
        Post(Lanes + "bindingFaceEquipment", new { LaneId = lane, FaceEquipmentId = faceId });
        Assert.Equal(lane, (int)Get($"{Lanes}getFaceEquipmentById/{faceId}")["LaneId"]);
        var got = Post($"{Lanes}getLaneById/{lane}");
        // One camera remains after the delete above, and the single bound face device makes the
        // names field exactly its name.
        Assert.Equal(("西门", 1, face), ((string)got["Remark"], (int)got["EquipmentCount"], (string)got["FaceEquipmentNames"]));
        // Deleting the lane deletes its cameras and unbinds its face devices.
        Post($"{Lanes}delete/{lane}");
        No($"{Lanes}delete/{lane}");
        Assert.Empty(Post($"{Lanes}getLaneEquipmentList/{lane}").AsArray());
        Assert.Null(Get($"{Lanes}getFaceEquipmentById/{faceId}")["LaneId"]);
    }

    [Fact]
    public void BlackListAddUpdatePageGetDelete()
    {
        var plate = Unique("黑");
        Post(BlackList + "addLaneBlackList", new { PlateNo = plate, Remark = "逃费" });
        No(BlackList + "addLaneBlackList", new { PlateNo = plate });
        // The first add is found by paging on the plate; Single would fail if the duplicate add
        // above had also been stored.
        var id = (int)Items(Post(BlackList + "queryLaneBlackListByPage", new { PlateNo = plate })).Single()["Id"];
        Post(BlackList + "updateLaneBlackList", new { Id = id, PlateNo = plate + "改" });
        Assert.Equal(plate + "改", (string)Get($"{BlackList}getLaneBlackListById/{id}")["PlateNo"]);
        No($"{WhiteList}deleteLaneWhiteList/{id}");
        Post($"{BlackList}deleteLaneBlackList/{id}");
    }

    [Fact]
    public void WhiteListAddUpdatePageGetDeleteWithCompaniesAndWeChatUsers()
    {
        var plate = Unique("白");
        var company = AddCompany();
        var companyId = (int)Post("api/dropDown/companys").AsArray().Single(c => (string)c["Name"] == company)["Id"];
        var driver = Unique("司机");
        // The WeChat sign-in goes with an empty token and returns the token that the registration
        // call then uses.
        var token = (string)Ok(HttpMethod.Post, "api/Weixin/open/auth?code=" + Unique("c"), new { }, "");
        Ok(HttpMethod.Post, "api/Weixin/open/registed", new { Name = driver, PhoneNumber = "13900000000", UserType = 1 }, token);
        var search = WhiteList + "fuzzySearchWeChatUser?searchInput=" + Uri.EscapeDataString(driver);
        // Without a token the fuzzy search answers 401; the next call goes through Get and finds
        // the registered driver.
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, search, token: "").Status);
        var user = (int)Get(search)[0]["Id"];
        Post(WhiteList + "addLaneWhiteList", new { PlateNo = plate, CompanyId = companyId, WeChatUserId = user, StartTime = "2026-01-01" });
        // These adds name a missing company, a missing WeChat user, or an end date before the
        // start, and each is refused.
        No(WhiteList + "addLaneWhiteList", new { PlateNo = plate + 1, CompanyId = -1 });
        No(WhiteList + "addLaneWhiteList", new { PlateNo = plate + 1, WeChatUserId = -1 });
        No(WhiteList + "addLaneWhiteList", new { PlateNo = plate + 1, StartTime = "2026-02-01", EndTime = "2026-01-01" });
        // Filtering on the fresh company finds only this entry, which also carries the driver's
        // name.
        var item = WhitePlate(new { CompanyId = companyId });
        Assert.Equal(driver, (string)item["WeChatUserName"]);
        var id = (int)item["Id"];
        // The update leaves out CompanyId and the read back shows it null, so an update replaces
        // the stored fields rather than merging them.
        Post(WhiteList + "updateLaneWhiteList", new { Id = id, PlateNo = plate, Remark = "长期" });
        item = Post($"{WhiteList}getLaneWhiteListById/{id}");
        Assert.Equal("长期", (string)item["Remark"]);
        Assert.Null(item["CompanyId"]);
        Post($"{WhiteList}deleteLaneWhiteList/{id}");
        No($"{WhiteList}deleteLaneWhiteList/{id}");
    }

    /// <summary>The record export (its header only) with these rows added, imported.</summary>
    private static (HttpStatusCode Status, JsonNode Body) Import(params string[][] rows)
    {
        var stream = new MemoryStream();
        // The export bytes go into a writable stream because the archive rewrites them in update
        // mode; leaveOpen keeps the stream usable after the archive is disposed.
        stream.Write(Bytes(HttpMethod.Post, "api/laneRecord/export", new { PlateNo = "-" }));
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
        {
            var entry = zip.GetEntry("xl/worksheets/sheet1.xml");
            string xml;
            using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
            // Argument row i becomes sheet row i + 2, because row 1 is the header, and cell c gets
            // the letter 'A' + c, so a row can hold at most 26 cells; for example rows[1][0] is
            // written as cell A3.
            var data = string.Concat(rows.Select((r, i) => $"<row r=\"{i + 2}\">" + string.Concat(r.Select((v, c) =>
                $"<c r=\"{(char)('A' + c)}{i + 2}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>"));
            // The entry is deleted and created anew so its content is replaced whole instead of
            // being written over the old bytes.
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open());
            // The rows go in after the last existing row, just before the sheet data closes; a
            // sheet with no row would not match, and nothing would be added.
            writer.Write(xml.Replace("</row></sheetData>", "</row>" + data + "</sheetData>"));
        }
        // The writer is disposed at the end of the block, before the archive; the archive in turn
        // writes the zip's central directory on dispose, which is why ToArray comes after the
        // block.
        return ImportFile(stream.ToArray());
    }

    /// <summary>
    /// Sends the file as multipart form data, with a FileName text part and the file in the part
    /// named File.
    /// </summary>
    private static (HttpStatusCode Status, JsonNode Body) ImportFile(byte[] file) => Send(HttpMethod.Post, WhiteList + "import",
        content: new MultipartFormDataContent { { new StringContent("w.xlsx"), "FileName" }, { new ByteArrayContent(file), "File", "w.xlsx" } });

    [Fact]
    public void WhiteListImportAddsRowsOrRefusesTheFile()
    {
        var company = AddCompany();
        var plate = Unique("导");
        // Row 2 fills plate, company name, start, end and remark; row 3 has only a plate, and the
        // import accepts both.
        Assert.Equal(HttpStatusCode.NoContent, Import(new[] { plate + 1, company, "2026-01-01", "2026-06-30", "导入" }, new[] { plate + 2 }).Status);
        Assert.Equal(company, (string)WhitePlate(new { PlateNo = plate + 1 })["CompanyName"]);
        Assert.NotNull(WhitePlate(new { PlateNo = plate + 2 }));
        // Row 3 of this file repeats a plate imported above, and the message names that row; row
        // 2's new plate is not added either, so one bad row refuses the whole file.
        Assert.Contains("第3行", (string)Import(new[] { plate + 3 }, new[] { plate + 1 }).Body["Message"]);
        Assert.Null(WhitePlate(new { PlateNo = plate + 3 }));
        // Bytes that are not a workbook give a bad request instead of a row error.
        Assert.Equal(HttpStatusCode.BadRequest, ImportFile(new byte[] { 1, 2, 3 }).Status);
    }

    [Fact]
    public void LaneRecordAddPagePictureAndExport()
    {
        // The device LaneRecordController names; an earlier run may have made it already.
        Send(HttpMethod.Post, Lanes + "addLaneEquipment", new { LaneId = AddLane(Unique("通道")), Name = "抓拍相机", DeviceId = "88BE42B0-93EA-45B9-ADC7-22F63BEC844E" });
        var picture = Guid.NewGuid().ToByteArray();
        // The upload goes with an empty token and carries only the picture; the 16 bytes of a new
        // Guid tell it apart from pictures of earlier runs.
        Send(HttpMethod.Post, "api/laneRecord/addLaneRecord", token: "", content: new MultipartFormDataContent { { new ByteArrayContent(picture), "file", "snap.jpg" } });
        // The test expects the record just added to come first in a one-item page for this plate
        // and to hold the uploaded picture, compared as Base64.
        var id = Items(Post("api/laneRecord/getLaneRecordByPage", new { PlateNo = "鄂A2M5S8", PerPageResults = 1 }))[0]["Id"];
        Assert.Equal(Convert.ToBase64String(picture), (string)Get($"api/laneRecord/getLaneRecordPicture/{id}")["CameraPicture"]);
        // A record id that doesn't exist is refused.
        Refused(HttpMethod.Get, "api/laneRecord/getLaneRecordPicture/-1");
        using var zip = new ZipArchive(new MemoryStream(Bytes(HttpMethod.Post, "api/laneRecord/export", new { PlateNo = "鄂A2M5S8" })));
        // Text cells of the workbook sit in the shared strings part, so the plate is looked for
        // there.
        Assert.Contains("鄂A2M5S8", new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd());
    }
}

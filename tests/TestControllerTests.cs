/*
 * Drives the file-operator controller's test actions over HTTP and checks each action's effect
 * through the regular APIs. Uploads go out as a multipart "file" part holding one fixed image.
 * Each test reads a count, record or queue before and after an action. The actions work on fixed
 * ids and device numbers, so the tests first create or upsert the devices, lanes, WeChat user and
 * shipping lists those actions expect. Counts are checked relative to their starting values, so
 * rows left from earlier runs do not break the assertions.
 */
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

/// <summary>TestController's actions, with the fixed ids and device numbers they name.</summary>
public class TestControllerTests
{
    /// <summary>
    /// Route prefix for every action call below; action names are appended exactly as given, letter
    /// case included.
    /// </summary>
    private const string Test = "api/testFileOperator/";

    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg==");

    /// <summary>
    /// Posts the image as a part named "file" with the file name p.png and returns the status
    /// together with the parsed body.
    /// </summary>
    private static (HttpStatusCode Status, JsonNode Body) Upload(string action) =>
        Send(HttpMethod.Post, Test + action, content: new MultipartFormDataContent { { new ByteArrayContent(Png), "file", "p.png" } });

    /// <summary>Shipping lists 157 and 693, which the controller names, on a weighbridge of their own.</summary>
    private static int ShippingLists()
    {
        // The add call returns the new weighbridge's id, which becomes both shipping lists'
        // WeighbridgeId.
        var weighbridge = (int)Post("api/weighbridgeManagement/add", new { Name = Unique("磅") });
        // When a row with the id already exists, the upsert resets Status to 1, clears QueueOrder
        // and moves it to this weighbridge, so a rerun finds both lists in the same state; a fresh
        // row leaves those columns at their defaults.
        foreach (var id in new[] { 157, 693 })
            Sql(@"insert into ShippingList (Id, PlateNo, WeighingType, FirstWeight, WeighbridgeId, CreateTime) values (@id, '粤A00003', 1, 3000, @b, now())
                on duplicate key update Status=1, QueueOrder=null, WeighbridgeId=@b", ("@id", id), ("@b", weighbridge));
        return weighbridge;
    }

    [Fact]
    public void UploadedFilesAreStoredAndReadBack()
    {
        // These four actions answer with the file as base64, so each body must decode to at least
        // one byte.
        foreach (var action in new[] { "TestUploadSnapFile", "TestUploadFaceFile", "TestUploadSignatureFile", "TestCompressAndUploadFile" })
        {
            var (status, body) = Upload(action);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.NotEmpty(Convert.FromBase64String((string)body));
        }
        // Goes four directory levels up from the test output to the app's file store; files are
        // counted in all subfolders, before and after the upload.
        var store = Path.Combine(AppContext.BaseDirectory, "../../../../src/App_Data/Files");
        var before = Directory.GetFiles(store, "*", SearchOption.AllDirectories).Length;
        // This action answers 204 and must add exactly one file, e.g. 12 files before means 13
        // after.
        Assert.Equal(HttpStatusCode.NoContent, Upload("testSignatureUpload").Status);
        Assert.Equal(before + 1, Directory.GetFiles(store, "*", SearchOption.AllDirectories).Length);
    }

    [Fact]
    public void DeviceRecordsAreStoredWithTheirPictures()
    {
        // Registers a device number the record actions name; the result is ignored, so a device
        // kept from an earlier run does not fail the test.
        Send(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = "51C291B0-DC88-4871-935B-2CEC9DF67D1B", Name = "门禁", EquipmentType = 1, EntranceAndExit = 1 });
        var lane = Unique("通道");
        Post("api/laneManagement/add", new { Name = lane });
        // The lane has a unique name, so the first row of that page is the lane just added.
        var laneId = (int)Post("api/laneManagement/getLaneByPage", new { Name = lane })["Results"][0]["Id"];
        Send(HttpMethod.Post, "api/laneManagement/addLaneEquipment", new { LaneId = laneId, Name = "相机", DeviceId = "C70C8EE5-DE39-472A-B146-BCB9BB5B0FD8", Direction = 1 });

        // Counts are read before each upload so the check is relative: the record for employee
        // test001 must raise the total by exactly one.
        var records = (int)Post("api/accessControllerRecord/getRecordByPage", new { EmployeeNo = "test001" })["TotalCount"];
        Assert.Equal(HttpStatusCode.NoContent, Upload("testUploadAccessControlRecord").Status);
        Assert.Equal(records + 1, (int)Post("api/accessControllerRecord/getRecordByPage", new { EmployeeNo = "test001" })["TotalCount"]);

        var laneRecords = (int)Post("api/laneRecord/getLaneRecordByPage", new { PlateNo = "陕A00001" })["TotalCount"];
        Assert.Equal(HttpStatusCode.NoContent, Upload("testUploadLaneRecord").Status);
        // The picture lookup takes the id of the first row on this one-row page.
        var page = Post("api/laneRecord/getLaneRecordByPage", new { PlateNo = "陕A00001", PerPageResults = 1 });
        Assert.Equal(laneRecords + 1, (int)page["TotalCount"]);
        Assert.NotNull(Get("api/laneRecord/getLaneRecordPicture/" + (int)page["Results"][0]["Id"]));
        // Its given SQL (SELECT TOP(1) ...) is SQL Server's: MariaDB refuses it, so nothing is updated.
        Assert.Equal(HttpStatusCode.InternalServerError, Upload("testLaneRecordUpdated").Status);
        // With an empty token the same action is refused with 401 before it runs.
        Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Post, Test + "testLaneRecordUpdated", token: "").Status);

        // WeChat user 32 is upserted with a fixed name; after the face picture upload, the face
        // library query by that name must find exactly one picture.
        Sql("insert into WeChatUser (Id, Name, CreateTime) values (32, '微信用户32', now()) on duplicate key update Name='微信用户32'");
        Assert.Equal(HttpStatusCode.NoContent, Upload("testUploadFacePicture").Status);
        Assert.Equal(1, (int)Post("api/faceLibrary/queryFacePictureByPage", new { Name = "微信用户32" })["TotalCount"]);
    }

    [Fact]
    public void WeighingSnapQueueOrderAndWeighingCheck()
    {
        var weighbridge = ShippingLists();
        Assert.Equal(HttpStatusCode.NoContent, Upload("testWeighingSnap").Status);
        // After the snap upload, shipping list 157 must carry a first weighing picture.
        Assert.NotNull((string)Get("api/squadCenter/queryShippingListById/157")["FirstWeighingPicture"]);
        // Queueing 157 must put it last in its weighbridge's queue; the weighbridge is new to this
        // test, so only these lists can be queued there.
        Post(Test + "testQueueOrder/157");
        var queue = Get("api/squadCenter/getQueueOrderByWeighbridgeId?weighbridgeId=" + weighbridge).AsArray();
        Assert.Equal(157, (int)queue.Last()["ShippingListId"]);
        // These two actions are only called; their bodies are not inspected.
        Post(Test + "testWeighing");
        Post(Test + "getSupplyPeriodByPlateNo");
    }
}

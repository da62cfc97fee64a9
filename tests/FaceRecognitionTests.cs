/*
 * Exercises entry applications, face equipment, the face library, the whitelist, access-control
 * records and attendance through the API. Each test creates its own data under Unique names,
 * numbers or a random user id, so tests and repeated runs don't collide. NewCompany,
 * NewApplication and NewEquipment add a record, ignore the add call's body, and find the new
 * record again through a paged search to get its Id. Most tests create, read, change and delete a
 * record, then expect the same call on the removed record to be refused with a fixed message.
 */
using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class FaceRecognitionTests
{
    /// <summary>
    /// Takes the first search result, which is only the new company because the name passed in is
    /// unique.
    /// </summary>
    private static int NewCompany(string name)
    {
        Post("api/companys/add", new { Name = name });
        return (int)Post("api/companys/pagination", new { Name = name })["Results"][0]["Id"];
    }

    /// <summary>
    /// One plate and one driver, entering today for 2 days, so the application is in effect when
    /// the whitelist look-up below runs.
    /// </summary>
    private static JsonNode NewApplication(int companyId, string idNumber, string plate)
    {
        Post("api/entryApplication/editApplication", new
        {
            CompanyId = companyId, EntryDate = DateTime.Today, Days = 2, PlateNos = new[] { plate },
            Drivers = new[] { new { DriverName = "张三", IdNumber = idNumber } }
        });
        // Searched by the driver's unique id number, so the first result is this application.
        return Post("api/entryApplication/pagination", new { IdNumber = idNumber })["Results"][0];
    }

    private static int NewEquipment(string deviceId)
    {
        Post("api/faceEquipment/add", new { DeviceId = deviceId, Name = deviceId, EquipmentType = 1, EntranceAndExit = 1 });
        return (int)Post("api/faceEquipment/getEquipmentByPage", new { Name = deviceId })["Results"][0]["Id"];
    }

    /// <summary>
    /// Compares node text, so a number field matches its decimal string, as with
    /// equipmentId.ToString() below.
    /// </summary>
    private static void Has(string path, string name, string value) => Assert.Contains(Get(path).AsArray(), n => n[name].ToString() == value);

    [Fact]
    public void EntryApplicationIsSavedReadAndExported()
    {
        var company = Unique("物流");
        var companyId = NewCompany(company);
        var (idNumber, plate) = (Unique("ID"), Unique("陕A"));
        var app = NewApplication(companyId, idNumber, plate);
        // A unique company name makes exactly one match.
        Assert.Equal(1, (int)Post("api/entryApplication/pagination", new { CompanyName = company })["TotalCount"]);
        // getById gives the application with its plates and drivers as nested lists.
        var merged = Get("api/entryApplication/getById/" + app["Id"]);
        Assert.Equal(plate, (string)merged["Plates"][0]["PlateNo"]);
        Assert.Equal(idNumber, (string)merged["Drivers"][0]["IdNumber"]);
        Assert.Equal(app["Id"].ToString(), Get("api/userWhitelist/getEffectiveEntryApplicationByIdNumber?idNumber=" + idNumber)["Id"].ToString());
        Has("api/entryApplication/getDriversByCompanyId/" + companyId, "IdNumber", idNumber);
        Has("api/entryApplication/getPlatesByCompanyId/" + companyId, "PlateNo", plate);
        Has("api/entryApplication/drivers", "IdNumber", idNumber);
        Has("api/entryApplication/plates", "PlateNo", plate);
        // Export must give more than 100 bytes, that is a real file rather than an empty body.
        Assert.True(Bytes(HttpMethod.Post, "api/entryApplication/export", new { CompanyName = company }).Length > 100);
        // The first call has no drivers either yet gets the company message, so the unknown
        // company is reported before the missing drivers.
        Assert.Equal("物流公司不存在", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = -1 }));
        Assert.Equal("司机不能为空", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = companyId }));
    }

    [Fact]
    public void EntryApplicationIsEditedReissuedAndDeleted()
    {
        var companyId = NewCompany(Unique("物流"));
        var id = (string)NewApplication(companyId, Unique("ID"), "陕A1")["AggregateRootId"];
        var other = Unique("ID");
        // Editing with the same AggregateRootId replaces the drivers and sends no PlateNos, so
        // below the search by the new id number finds the same application with PlateNos null.
        Post("api/entryApplication/editApplication", new { AggregateRootId = id, CompanyId = companyId, EntryDate = DateTime.Today, Drivers = new[] { new { DriverName = "李四", IdNumber = other } } });
        var app = Post("api/entryApplication/pagination", new { IdNumber = other })["Results"][0];
        Assert.Equal(id, (string)app["AggregateRootId"]);
        Assert.Null(app["PlateNos"]);
        Post("api/entryApplication/reIssueDriverInformation?aggregateId=" + id);
        Post("api/entryApplication/deleteEntryApplication?aggregateId=" + id);
        // After deletion the same id is refused as not existing.
        Assert.Equal("进厂申请不存在", Refused(HttpMethod.Post, "api/entryApplication/deleteEntryApplication?aggregateId=" + id));
    }

    [Fact]
    public void GatesPeriodsDaysAndCompanysAreRead()
    {
        Assert.NotNull(Get("api/entryApplication/gates").AsArray());
        Assert.NotNull(Get("api/entryApplication/entryPeriods?date=2024-01-01").AsArray());
        // Only the status is checked for days and companys, not the body.
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "api/entryApplication/days").Status);
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "api/entryApplication/companys").Status);
    }

    [Fact]
    public void FaceEquipmentIsAddedUpdatedAndDeleted()
    {
        var deviceId = Unique("FE");
        var id = NewEquipment(deviceId);
        // A DeviceId already in use is refused.
        Assert.Equal("设备编号已存在", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = deviceId, Name = "x", EquipmentType = 1, EntranceAndExit = 1 }));
        // EquipmentType 9 is refused with the door type message.
        Assert.Equal("门类型不正确", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = "x", Name = "x", EquipmentType = 9 }));
        Post("api/faceEquipment/update", new { Id = id, DeviceId = deviceId, Name = "x", EquipmentType = 2, EntranceAndExit = 2, Port = 80 });
        Assert.Equal(80, (int)Get("api/faceEquipment/getById/" + id)["Port"]);
        Post("api/faceEquipment/delete", new { Id = id });
        Assert.Equal("人脸设备不存在", Refused(HttpMethod.Post, "api/faceEquipment/delete", new { Id = id }));
    }

    [Fact]
    public void FaceLibraryVerifiesSendsReissuesAndDeletes()
    {
        var equipmentId = NewEquipment(Unique("FE"));
        // Random.Next's upper bound is exclusive, so the id is 100000 to 899999, far enough apart
        // that runs rarely pick the same user.
        var userId = Random.Shared.Next(100000, 900000);
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg==");
        // uploadType 2 files the bytes as a face picture; the stored name that comes back is what
        // the verification request sends.
        var picture = (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=2", content: new MultipartFormDataContent { { new ByteArrayContent(png), "bytes", "f.png" } });
        Post("api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = picture });
        // Up to 100 records with verification status 1 are fetched and the first one of this
        // test's user is taken.
        var id = (int)Post("api/faceLibrary/queryFacePictureByPage", new { PerPageResults = 100, VerificationStatus = 1 })["Results"].AsArray()
            .First(f => (int)f["WeChatUserId"] == userId)["Id"];
        Assert.Equal(picture, (string)Get("api/faceLibrary/queryFacePictureById/" + id)["FacePicture"]);
        Assert.NotEmpty((string)Get("api/faceLibrary/getFacePicture/" + id)["Picture"]);
        // The equipment added at the start is listed for this face.
        Has("api/faceLibrary/getEquipmentForFaceLibrary/" + id, "FaceEquipmentId", equipmentId.ToString());
        Post("api/faceLibrary/reissue/" + id);
        // A picture name with no stored file is refused with a message containing "文件".
        Assert.Contains("文件", Refused(HttpMethod.Post, "api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = "face/none.jpg" }));
        Post("api/faceLibrary/deleteFacePicture/" + id);
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Post, "api/faceLibrary/reissue/" + id));
        // Once deleted, both reissuing and reading the picture are refused with the same message.
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Get, "api/faceLibrary/getFacePicture/" + id));
        // Removes the equipment this test added.
        Post("api/faceEquipment/delete", new { Id = equipmentId });
    }

    [Fact]
    public void WhitelistIsAddedReadAndRemoved()
    {
        var idNumber = Unique("ID");
        Post("api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber });
        // Adding the same id number twice is refused.
        Assert.Equal("该身份证号已在白名单中", Refused(HttpMethod.Post, "api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber }));
        var id = Post("api/userWhitelist/getByPage", new { IdNumber = idNumber })["Results"][0]["Id"];
        Assert.Equal("王五", (string)Get("api/userWhitelist/getById/" + id)["Name"]);
        Post("api/userWhitelist/removeUserWhitelist/" + id);
        Assert.Equal("白名单不存在", Refused(HttpMethod.Post, "api/userWhitelist/removeUserWhitelist/" + id));
    }

    [Fact]
    public void AccessControlRecordsArePagedAndExported()
    {
        // An employee number of "none" matches no record, so TotalCount is 0.
        Assert.Equal(0, (int)Post("api/accessControllerRecord/getRecordByPage", new { EmployeeNo = "none" })["TotalCount"]);
        // Exports with an empty filter and still expects more than 100 bytes.
        Assert.True(Bytes(HttpMethod.Post, "api/accessControllerRecord/export", new { }).Length > 100);
        // Id -1 has no record, so its picture is refused.
        Assert.Equal("门禁记录照片不存在", Refused(HttpMethod.Get, "api/accessControllerRecord/getRecordPicture/-1"));
    }

    [Fact]
    public void AttendanceIsInsertedReadExportedAndSyncedToErp()
    {
        var employeeNo = Unique("E");
        Post("api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, AttendanceType = 1 });
        // AttendanceType 5 is refused.
        Assert.Equal("考勤类型不正确", Refused(HttpMethod.Post, "api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, AttendanceType = 5 }));
        var id = Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo })["Results"][0]["Id"];
        Assert.Equal(employeeNo, (string)Get("api/attendanceRecord/getAttendanceRecordById/" + id)["EmployeeNo"]);
        Assert.True(Bytes(HttpMethod.Post, "api/attendanceRecord/exportAttendanceRecord", new { EmployeeNo = employeeNo }).Length > 100);
        Post("api/attendanceRecord/manualSyncAttendanceRecord");
        // After the manual sync the new record counts among the synced ones, exactly once.
        Assert.Equal(1, (int)Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo, IsSynced = true })["TotalCount"]);
    }
}

using System.Net;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step6Tests
{
    private static int NewCompany(string name)
    {
        Post("api/companys/add", new { Name = name });
        return (int)Post("api/companys/pagination", new { Name = name })["Results"][0]["Id"];
    }

    private static JsonNode NewApplication(int companyId, string idNumber, string plate)
    {
        Post("api/entryApplication/editApplication", new
        {
            CompanyId = companyId, EntryGate = "A", EntryDate = DateTime.Today, Days = 2,
            Drivers = new[] { new { DriverName = "张三", IdNumber = idNumber } }, PlateNos = new[] { plate }
        });
        return Post("api/entryApplication/pagination", new { IdNumber = idNumber })["Results"][0];
    }

    private static int NewEquipment(string deviceId)
    {
        Post("api/faceEquipment/add", new { DeviceId = deviceId, Name = deviceId, EquipmentType = 1, EntranceAndExit = 1 });
        return (int)Post("api/faceEquipment/getEquipmentByPage", new { Name = deviceId })["Results"][0]["Id"];
    }

    [Fact]
    public void EntryApplicationIsSavedReadAndExported()
    {
        var companyName = Unique("物流");
        var companyId = NewCompany(companyName);
        var idNumber = Unique("ID");
        var plate = Unique("陕A");
        var app = NewApplication(companyId, idNumber, plate);
        Assert.Equal(1, (int)Post("api/entryApplication/pagination", new { CompanyName = companyName })["TotalCount"]);
        var merged = Get("api/entryApplication/getById/" + app["Id"]);
        Assert.Equal(idNumber, (string)merged["Drivers"][0]["IdNumber"]);
        Assert.Equal(plate, (string)merged["Plates"][0]["PlateNo"]);
        Assert.Equal((string)app["AggregateRootId"], (string)Get("api/userWhitelist/getEffectiveEntryApplicationByIdNumber?idNumber=" + idNumber)["AggregateRootId"]);
        Assert.Contains(Get("api/entryApplication/getDriversByCompanyId/" + companyId).AsArray(), d => (string)d["IdNumber"] == idNumber);
        Assert.Contains(Get("api/entryApplication/getPlatesByCompanyId/" + companyId).AsArray(), p => (string)p["PlateNo"] == plate);
        Assert.Contains(Get("api/entryApplication/drivers").AsArray(), d => (string)d["IdNumber"] == idNumber);
        Assert.Contains(Get("api/entryApplication/plates").AsArray(), p => (string)p["PlateNo"] == plate);
        Assert.True(Bytes(HttpMethod.Post, "api/entryApplication/export", new { CompanyName = companyName }).Length > 100);
        Assert.Equal("物流公司不存在", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = -1 }));
        Assert.Equal("司机不能为空", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = companyId }));
    }

    [Fact]
    public void EntryApplicationIsEditedReissuedAndDeleted()
    {
        var companyId = NewCompany(Unique("物流"));
        var aggregateId = (string)NewApplication(companyId, Unique("ID"), Unique("陕A"))["AggregateRootId"];
        var other = Unique("ID");
        Post("api/entryApplication/editApplication", new
        {
            AggregateRootId = aggregateId, CompanyId = companyId, EntryDate = DateTime.Today,
            Drivers = new[] { new { DriverName = "李四", IdNumber = other } }
        });
        var app = Post("api/entryApplication/pagination", new { IdNumber = other })["Results"][0];
        Assert.Equal(aggregateId, (string)app["AggregateRootId"]);
        Assert.Null((string)app["PlateNos"]);
        Post("api/entryApplication/reIssueDriverInformation?aggregateId=" + aggregateId);
        Post("api/entryApplication/deleteEntryApplication?aggregateId=" + aggregateId);
        Assert.Equal("进厂申请不存在", Refused(HttpMethod.Post, "api/entryApplication/deleteEntryApplication?aggregateId=" + aggregateId));
    }

    [Fact]
    public void GatesPeriodsDaysAndCompanysAreRead()
    {
        Assert.NotNull(Get("api/entryApplication/gates").AsArray());
        Assert.NotNull(Get("api/entryApplication/entryPeriods?date=" + DateTime.Today.ToString("yyyy-MM-dd")).AsArray());
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "api/entryApplication/days").Status);
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "api/entryApplication/companys").Status);
    }

    [Fact]
    public void FaceEquipmentIsAddedUpdatedAndDeleted()
    {
        var deviceId = Unique("FE");
        var id = NewEquipment(deviceId);
        Assert.Equal("设备编号已存在", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = deviceId, Name = "x", EquipmentType = 1, EntranceAndExit = 1 }));
        Assert.Equal("门类型不正确", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = Unique("FE"), Name = "x", EquipmentType = 9, EntranceAndExit = 1 }));
        Post("api/faceEquipment/update", new { Id = id, DeviceId = deviceId, Name = "x", EquipmentType = 2, EntranceAndExit = 2, RemoteHostAddress = "198.51.100.7" });
        Assert.Equal("198.51.100.7", (string)Get("api/faceEquipment/getById/" + id)["RemoteHostAddress"]);
        Post("api/faceEquipment/delete", new { Id = id });
        Assert.Equal("人脸设备不存在", Refused(HttpMethod.Post, "api/faceEquipment/delete", new { Id = id }));
    }

    [Fact]
    public void FaceLibraryVerifiesSendsReissuesAndDeletes()
    {
        var equipmentId = NewEquipment(Unique("FE"));
        var userId = Random.Shared.Next(100000, 900000);
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg==");
        var picture = (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=2", content: new MultipartFormDataContent { { new ByteArrayContent(png), "bytes", "face.png" } });
        Post("api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = picture });
        var id = (int)Post("api/faceLibrary/queryFacePictureByPage", new { PerPageResults = 100, VerificationStatus = 1 })["Results"].AsArray()
            .First(f => (int)f["WeChatUserId"] == userId)["Id"];
        Assert.Equal(picture, (string)Get("api/faceLibrary/queryFacePictureById/" + id)["FacePicture"]);
        Assert.False(string.IsNullOrEmpty((string)Get("api/faceLibrary/getFacePicture/" + id)["Picture"]));
        Assert.Contains(Get("api/faceLibrary/getEquipmentForFaceLibrary/" + id).AsArray(), s => (int)s["FaceEquipmentId"] == equipmentId && s["UpdateTime"] != null);
        Post("api/faceLibrary/reissue/" + id);
        Assert.Contains("文件", Refused(HttpMethod.Post, "api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = "face/none.jpg" }));
        Post("api/faceLibrary/deleteFacePicture/" + id);
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Post, "api/faceLibrary/reissue/" + id));
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Get, "api/faceLibrary/getFacePicture/" + id));
        Post("api/faceEquipment/delete", new { Id = equipmentId });
    }

    [Fact]
    public void WhitelistIsAddedReadAndRemoved()
    {
        var idNumber = Unique("ID");
        Post("api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber });
        Assert.Equal("该身份证号已在白名单中", Refused(HttpMethod.Post, "api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber }));
        var id = (int)Post("api/userWhitelist/getByPage", new { IdNumber = idNumber })["Results"][0]["Id"];
        Assert.Equal("王五", (string)Get("api/userWhitelist/getById/" + id)["Name"]);
        Post("api/userWhitelist/removeUserWhitelist/" + id);
        Assert.Equal("白名单不存在", Refused(HttpMethod.Post, "api/userWhitelist/removeUserWhitelist/" + id));
    }

    [Fact]
    public void AccessControlRecordsArePagedAndExported()
    {
        Assert.Equal(0, (int)Post("api/accessControllerRecord/getRecordByPage", new { EmployeeNo = "none" })["TotalCount"]);
        Assert.True(Bytes(HttpMethod.Post, "api/accessControllerRecord/export", new { }).Length > 100);
        Assert.Equal("门禁记录照片不存在", Refused(HttpMethod.Get, "api/accessControllerRecord/getRecordPicture/-1"));
    }

    [Fact]
    public void AttendanceIsInsertedReadExportedAndSyncedToErp()
    {
        var employeeNo = Unique("E");
        Post("api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, AttendanceType = 1 });
        Assert.Equal("考勤类型不正确", Refused(HttpMethod.Post, "api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, AttendanceType = 5 }));
        var id = (string)Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo })["Results"][0]["Id"];
        Assert.Equal(employeeNo, (string)Get("api/attendanceRecord/getAttendanceRecordById/" + id)["EmployeeNo"]);
        Assert.True(Bytes(HttpMethod.Post, "api/attendanceRecord/exportAttendanceRecord", new { EmployeeNo = employeeNo }).Length > 100);
        Post("api/attendanceRecord/manualSyncAttendanceRecord");
        Assert.Equal(1, (int)Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo, IsSynced = true })["TotalCount"]);
    }
}

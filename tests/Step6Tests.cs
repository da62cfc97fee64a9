using System.Net;
using System.Text.Json.Nodes;

namespace NordeFen.UnattendedWeighing.Tests;

public class Step6Tests
{
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg==");

    private static int NewCompany(string name)
    {
        Post("api/companys/add", new { Name = name });
        return (int)Post("api/companys/pagination", new { Name = name })["Results"][0]["Id"];
    }

    private static JsonNode NewApplication(int companyId, string idNumber, string plate)
    {
        Post("api/entryApplication/editApplication", new
        {
            CompanyId = companyId, EntryGate = "A", EntryDate = DateTime.Today, EntryPeriod = "P1", Days = 2,
            Drivers = new[] { new { DriverName = "张三", IdNumber = idNumber, Phone = "13800000000" } }, PlateNos = new[] { plate }
        });
        return Post("api/entryApplication/pagination", new { IdNumber = idNumber })["Results"][0];
    }

    private static string Upload()
    {
        var content = new MultipartFormDataContent { { new ByteArrayContent(Png), "bytes", "face.png" } };
        return (string)Ok(HttpMethod.Post, "api/erp/photo?uploadType=2", content: content);
    }

    private static int NewEquipment(string deviceId)
    {
        Post("api/faceEquipment/add", new { DeviceId = deviceId, Name = deviceId, EquipmentType = 1, EntranceAndExit = 1 });
        return (int)Post("api/faceEquipment/getEquipmentByPage", new { Name = deviceId })["Results"][0]["Id"];
    }

    [Fact]
    public void EntryApplicationIsSavedPagedMergedAndExported()
    {
        var companyName = Unique("物流");
        var companyId = NewCompany(companyName);
        var idNumber = Unique("ID");
        var plate = Unique("陕A");
        var app = NewApplication(companyId, idNumber, plate);
        Assert.Equal(companyName, (string)app["CompanyName"]);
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
        Assert.Equal("物流公司不存在", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = -1, Drivers = new[] { new { DriverName = "a", IdNumber = "b" } } }));
        Assert.Equal("司机不能为空", Refused(HttpMethod.Post, "api/entryApplication/editApplication", new { CompanyId = companyId }));
    }

    [Fact]
    public void EntryApplicationIsEditedReissuedAndDeleted()
    {
        var companyId = NewCompany(Unique("物流"));
        var idNumber = Unique("ID");
        var aggregateId = (string)NewApplication(companyId, idNumber, Unique("陕A"))["AggregateRootId"];
        var other = Unique("ID");
        Post("api/entryApplication/editApplication", new
        {
            AggregateRootId = aggregateId, CompanyId = companyId, EntryDate = DateTime.Today, Days = 1,
            Drivers = new[] { new { DriverName = "李四", IdNumber = other } }
        });
        var app = Post("api/entryApplication/pagination", new { IdNumber = other })["Results"][0];
        Assert.Equal(aggregateId, (string)app["AggregateRootId"]);
        Assert.Null((string)app["PlateNos"]);
        Post("api/entryApplication/reIssueDriverInformation?aggregateId=" + aggregateId);
        Post("api/entryApplication/deleteEntryApplication?aggregateId=" + aggregateId);
        Assert.Equal(0, (int)Post("api/entryApplication/pagination", new { IdNumber = other })["TotalCount"]);
        Assert.Equal("进厂申请不存在", Refused(HttpMethod.Post, "api/entryApplication/deleteEntryApplication?aggregateId=" + aggregateId));
        Assert.Equal("进厂申请不存在", Refused(HttpMethod.Post, "api/entryApplication/reIssueDriverInformation?aggregateId=" + aggregateId));
    }

    [Fact]
    public void GatesPeriodsAndDaysComeFromTheDictionary()
    {
        Assert.NotNull(Get("api/entryApplication/gates").AsArray());
        Assert.NotNull(Get("api/entryApplication/entryPeriods?date=" + DateTime.Today.ToString("yyyy-MM-dd")).AsArray());
        Get("api/entryApplication/days");
        Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "api/entryApplication/companys").Status);
    }

    [Fact]
    public void FaceEquipmentIsAddedUpdatedBoundAndDeleted()
    {
        var deviceId = Unique("FE");
        var id = NewEquipment(deviceId);
        Assert.Equal("设备编号已存在", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = deviceId, Name = "x", EquipmentType = 1, EntranceAndExit = 1 }));
        Assert.Equal("门类型不正确", Refused(HttpMethod.Post, "api/faceEquipment/add", new { DeviceId = Unique("FE"), Name = "x", EquipmentType = 9, EntranceAndExit = 1 }));
        Post("api/faceEquipment/update", new { Id = id, DeviceId = deviceId, Name = deviceId + "B", EquipmentType = 2, EntranceAndExit = 2, RemoteHostAddress = "198.51.100.7" });
        var equipment = Get("api/faceEquipment/getById/" + id);
        Assert.Equal(2, (int)equipment["EquipmentType"]);
        Assert.Equal("198.51.100.7", (string)equipment["RemoteHostAddress"]);
        Post("api/faceEquipment/delete", new { Id = id });
        Assert.Equal("人脸设备不存在", Refused(HttpMethod.Post, "api/faceEquipment/delete", new { Id = id }));
    }

    [Fact]
    public void FaceLibraryVerifiesSendsReissuesAndDeletes()
    {
        var equipmentId = NewEquipment(Unique("FE"));
        var userId = Random.Shared.Next(100000, 900000);
        var picture = Upload();
        Post("api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = picture });
        var face = Post("api/faceLibrary/queryFacePictureByPage", new { PerPageResults = 100, VerificationStatus = 1 })["Results"].AsArray()
            .First(f => (int)f["WeChatUserId"] == userId);
        var id = (int)face["Id"];
        Assert.Equal(picture, (string)Get("api/faceLibrary/queryFacePictureById/" + id)["FacePicture"]);
        Assert.False(string.IsNullOrEmpty((string)Get("api/faceLibrary/getFacePicture/" + id)["Picture"]));
        var sends = Get("api/faceLibrary/getEquipmentForFaceLibrary/" + id).AsArray();
        Assert.Contains(sends, s => (int)s["FaceEquipmentId"] == equipmentId && s["UpdateTime"] != null && (int)s["FaceSendStatus"] == 0);
        Post("api/faceLibrary/reissue/" + id);
        Assert.Contains("文件", Refused(HttpMethod.Post, "api/faceLibrary/verification", new { WeChatUserId = userId, FacePicture = "face/none.jpg" }));
        Post("api/faceLibrary/deleteFacePicture/" + id);
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Post, "api/faceLibrary/reissue/" + id));
        Assert.Equal("人脸图片不存在", Refused(HttpMethod.Get, "api/faceLibrary/getFacePicture/" + id));
        Post("api/faceEquipment/delete", new { Id = equipmentId });
    }

    [Fact]
    public void WhitelistIsAddedPagedAndRemoved()
    {
        var idNumber = Unique("ID");
        Post("api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber, CompanyName = "某公司" });
        Assert.Equal("该身份证号已在白名单中", Refused(HttpMethod.Post, "api/userWhitelist/addUserWhitelist", new { Name = "王五", IdNumber = idNumber }));
        var id = (int)Post("api/userWhitelist/getByPage", new { IdNumber = idNumber })["Results"][0]["Id"];
        Assert.Equal("王五", (string)Get("api/userWhitelist/getById/" + id)["Name"]);
        Post("api/userWhitelist/removeUserWhitelist/" + id);
        Assert.Equal("白名单不存在", Refused(HttpMethod.Post, "api/userWhitelist/removeUserWhitelist/" + id));
    }

    [Fact]
    public void AccessControlRecordsArePagedAndExported()
    {
        Assert.True((int)Post("api/accessControllerRecord/getRecordByPage", new { EmployeeNo = "none" })["TotalCount"] == 0);
        Assert.True(Bytes(HttpMethod.Post, "api/accessControllerRecord/export", new { }).Length > 100);
        Assert.Equal("门禁记录照片不存在", Refused(HttpMethod.Get, "api/accessControllerRecord/getRecordPicture/-1"));
    }

    [Fact]
    public void AttendanceIsInsertedPagedExportedAndSyncedToErp()
    {
        var employeeNo = Unique("E");
        Post("api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, EmployeeName = "赵六", AttendanceType = 1 });
        Post("api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, EmployeeName = "赵六", AttendanceType = 2 });
        Assert.Equal("考勤类型不正确", Refused(HttpMethod.Post, "api/attendanceRecord/insertAttendanceRecord", new { EmployeeNo = employeeNo, AttendanceType = 5 }));
        var page = Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo });
        Assert.Equal(2, (int)page["TotalCount"]);
        var id = (string)page["Results"][0]["Id"];
        Assert.Equal(employeeNo, (string)Get("api/attendanceRecord/getAttendanceRecordById/" + id)["EmployeeNo"]);
        Assert.True(Bytes(HttpMethod.Post, "api/attendanceRecord/exportAttendanceRecord", new { EmployeeNo = employeeNo }).Length > 100);
        Post("api/attendanceRecord/manualSyncAttendanceRecord");
        Assert.Equal(2, (int)Post("api/attendanceRecord/getAttendanceRecordByPage", new { EmployeeNo = employeeNo, IsSynced = true })["TotalCount"]);
    }
}

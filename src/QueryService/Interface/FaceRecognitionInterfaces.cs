using System.Collections.Generic;
using System.IO;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.DTO.DockingAttendance;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin;
using NordeFen.UnattendedWeighing.QueryService.ViewModel.Weixin.WeixinWeb;

namespace NordeFen.UnattendedWeighing.QueryService.Interface
{
    public interface IEntryApplicationQueryService
    {
        EntryApplicationPaginationViewModel GetEntryApplicationByPage(EntryApplicationByPageDto dto, string companyName);
        EntryApplicationMergeDataViewModel GetEntryApplicationMergeDataById(int id);
        MemoryStream Export(EntryApplicationByPageDto dto);
        EntryApplicationViewModel GetEffectiveEntryApplicationByIdNumber(string idNumber);
    }

    public interface IDriverQueryService
    {
        List<DriverPageViewModel> GetAllDrivers();
        List<DriverPageViewModel> GetDriversByCompanyId(int companyId);
    }

    public interface IPlateQueryService
    {
        List<PlatePageViewModel> GetAllPlates();
        List<PlatePageViewModel> GetPlatesByCompanyId(int companyId);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.Weixin.WeixinWeb
{
    public interface IApplyInFactoryQueryService
    {
        List<EntryGateViewModel> GetGates();
        List<EntryPeriodViewModel> GetEntryPeriods(string date);
        int? GetDays();
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement
{
    public interface IFaceEquipmentQueryService
    {
        EquipmentPaginationViewModel GetEquipmentByPage(FaceEquipmentDto dto);
        EquipmentViewModel GetById(int id);
        IList<EquipmentForFaceLibraryViewModel> GetEquipmentForFaceLibrary(int faceId);
    }

    public interface IFaceLibraryQueryService
    {
        FaceLibraryViewModel QueryById(int id);
        FaceLibraryPaginationViewModel QueryByPage(FaceLibraryPageDto dto);
        PictureViewModel GetFacePicture(int id);
    }

    public interface IUserWhitelistQueryService
    {
        UserWhitelistPaginationViewModel GetByPage(UserWhitelistPageDto dto);
        UserWhitelistViewModel GetById(int id);
    }

    public interface IAccessControlRecordQueryService
    {
        AccessControlRecordPaginationViewModel GetRecordByPage(AccessControlRecordPageDto dto);
        PictureViewModel GetRecordPicture(int recordId);
        MemoryStream Export(AccessControlRecordPageDto dto);
    }
}

namespace NordeFen.UnattendedWeighing.QueryService.Interface.DockingAttendance
{
    public interface IAttendanceRecordQueryService
    {
        AttendanceRecordPaginationViewModel GetAttendanceRecordByPage(AttendanceRecordByPageDto dto);
        AttendanceRecordViewModel GetAttendanceRecordById(string aggregateRootId);
        MemoryStream Export(AttendanceRecordByPageDto dto);
    }
}

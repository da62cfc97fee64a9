/*
 * Contracts for lane queries: lanes and their devices, the lane black and white lists, and lane
 * passage records, with paging, single-row lookups, pictures and Excel export.
 * LaneManagementQueryService, LaneListQueryService and LaneRecordQueryService implement them.
 */
using System.Collections.Generic;
using System.IO;
using NordeFen.UnattendedWeighing.QueryService.DTO.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;

namespace NordeFen.UnattendedWeighing.QueryService.Interface.LicensePlateRecognitionManagement
{
    public interface ILaneManagementQueryService
    {
        /// <summary>
        /// Lane options for a drop-down, as id and name pairs.
        /// </summary>
        IList<LaneDropDownViewModel> GetLaneDropDown();
        LanePaginationViewModel GetLaneByPage(LaneByPageDto dto);
        LaneViewModel GetLaneById(int id);
        LaneEquipmentViewModel GetLaneEquipmentById(int id);
        IList<LaneEquipmentViewModel> GetLaneEquipmentList(int laneId);
        /// <summary>
        /// Lists face devices as drop-down items rather than as lane devices.
        /// </summary>
        IList<DropDownViewModel> QueryFaceEquipmentList();
    }

    public interface ILaneBlackListQueryService
    {
        /// <summary>
        /// Both list contracts take the same DTO type and return the same pagination type.
        /// </summary>
        LaneListPaginationViewModel QueryLaneBlackListByPage(LaneListByPageDto dto);
        LaneBlackListViewModel GetById(int id);
    }

    public interface ILaneWhiteListQueryService
    {
        LaneListPaginationViewModel GetWhiteListByPage(LaneListByPageDto dto);
        List<CompanyListModel> GetCompany();
        /// <summary>
        /// This lookup and GetById on the black list share a signature, so one class implementing
        /// both must implement at least one of them explicitly.
        /// </summary>
        LaneListViewModel GetById(int id);
    }

    public interface ILaneRecordQueryService
    {
        LaneRecordPaginationViewModel GetLaneRecordByPage(LaneRecordPageDto dto);
        /// <summary>
        /// A single record yields several pictures in one model.
        /// </summary>
        LaneRecordPictureViewModel GetLaneRecordPicture(int recordId);
        MemoryStream Export(LaneRecordPageDto dto);
    }
}

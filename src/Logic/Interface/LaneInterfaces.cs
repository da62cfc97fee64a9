/*
 * Declares the contracts for lanes and their devices, the black and white plate lists, and lane
 * records, all of which LaneLogic.cs implements.
 */
using System.IO;
using NordeFen.UnattendedWeighing.Logic.Command;

namespace NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement
{
    public interface ILaneManagementLogic
    {
        void Add(AddLaneCommand command);
        void Update(UpdateLaneCommand command);
        void Delete(int id);
        void AddLaneEquipment(AddLaneEquipmentCommand command);
        void UpdateLaneEquipment(UpdateLaneEquipmentCommand command);
        void DeleteLaneEquipment(int id);
    }

    public interface ILaneBlackListLogic
    {
        void Add(AddLaneBlackListCommand command);
        void Update(EditBlackListCommand command);
        void Delete(int id);
    }

    public interface ILaneWhiteListLogic
    {
        /// <summary>
        /// The Lane suffix keeps DeleteLane(int) apart from the black list's Delete(int), since
        /// LaneListLogic implements both interfaces.
        /// </summary>
        void AddLane(AddWhiteListCommand command);
        void UpdateLane(EditWhiteListCommand command);
        void DeleteLane(int id);
        /// <summary>
        /// If any row breaks a rule, the whole file is refused.
        /// </summary>
        void Import(Stream stream, string fileName);
    }

    public interface ILaneRecordLogic
    {
        void Add(AddLaneRecordCommand command);
        void Update(EditLaneRecordCommand command);
    }
}

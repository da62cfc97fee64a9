/*
 * Declares contracts, spread over three namespaces, for entry applications, face devices, the face
 * library, the user whitelist, access-control records and attendance records; each member takes a
 * command or an id and returns nothing.
 */
using NordeFen.UnattendedWeighing.Logic.Command;

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface IEntryApplicationLogic
    {
        /// <summary>
        /// Entry applications are addressed by a string aggregate id, whereas the face management
        /// members below take int ids.
        /// </summary>
        void DeleteEntryApplication(string aggregateId);
        void ReIssueDriverInformation(string aggregateId);
        void EditWeiXin(EditEntryApplicationWeiXinCommand command);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement
{
    public interface IFaceEquipmentLogic
    {
        void Add(AddFaceEquipmentCommand command);
        void Update(UpdateFaceEquipmentCommand command);
        void Delete(DeleteFaceEquipmentCommand command);
        /// <summary>
        /// Unbinding takes only the device's int id, while binding takes a full command.
        /// </summary>
        void UnbindFaceEquipment(int id);
        void bindFaceEquipment(BindingFaceEquipmentCommand command);
    }

    public interface IFaceLibraryLogic
    {
        void Add(AddFaceLibraryCommand command);
        void Verification(VerificationFacePhotoCommand command);
        void Delete(int id);
        void Reissue(int faceLibraryId);
    }

    public interface IUserWhitelistLogic
    {
        void Add(AddUserWhitelistCommand command);
        void Remove(int id);
    }

    public interface IAccessControlRecordLogic
    {
        void Add(AddAccessControlRecordCommand command);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.DockingAttendance
{
    public interface IAttendanceRecordLogic
    {
        void InsertAttendanceRecord(AddAttendanceRecordCommand command);
    }
}

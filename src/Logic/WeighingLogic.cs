/*
 * Stores weighbridge camera snapshots against shipping lists, and looks up a plate's supply period
 * from its entry applications. The command and interfaces these need are declared alongside, with
 * an empty ship paper logic. A snapshot is uploaded through the file operator under a new .jpg
 * name. The value returned by the upload becomes the list's first or second weighing picture. The
 * supply period comes from the entry application with the highest id that lists the plate.
 */
using System;
using System.Linq;
using JALNOVO.Common.File;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    /// <summary>A weighbridge camera's snapshot of a shipping list's first or second weighing.</summary>
    public class AddWeighingSnapPictureCommand
    {
        public int ShippingListId { get; set; }
        public int WeighingTimes { get; set; }
        public byte[] FileData { get; set; }
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface IWeighingSnapPictureLogic
    {
        void Add(AddWeighingSnapPictureCommand command);
    }

    public interface IShipPaperLogic
    {
    }

    public interface IWeighingApplicationLogic
    {
        void GetSupplyPeriodByPlateNo(string plateNo, out DateTime? startDate, out DateTime? endDate, out int? companyId, out string companyName);
    }
}

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WeighingSnapPictureLogic : LogicBase, IWeighingSnapPictureLogic
    {
        private readonly IShippingListUpdateRepository _shippingLists;
        private readonly IFileOperator _fileOperator;

        public WeighingSnapPictureLogic(IShippingListUpdateRepository shippingLists, IFileOperator fileOperator)
        {
            _shippingLists = shippingLists;
            _fileOperator = fileOperator;
        }

        /// <summary>
        /// Stores the snapshot and links it to the shipping list as the picture of that weighing.
        /// </summary>
        public void Add(AddWeighingSnapPictureCommand command)
        {
            var shippingList = _shippingLists.Get(command.ShippingListId);
            Require(shippingList != null, "派车单不存在");
            // The list is checked before the file content, and nothing is uploaded unless both
            // checks pass.
            Require(command.FileData != null && command.FileData.Length > 0, "文件内容为空");
            // A new Guid names each upload, so a repeated snapshot of the same weighing is stored
            // as a new file and the list is linked to that one.
            var picture = _fileOperator.UploadFileStream(command.FileData, Guid.NewGuid() + ".jpg");
            // Only 1 selects the first weighing; 2 and any other value go to the second.
            if (command.WeighingTimes == 1)
                shippingList.FirstWeighingPicture = picture;
            else
                shippingList.SecondWeighingPicture = picture;
            _shippingLists.Update(shippingList);
            Record(new { command.ShippingListId, command.WeighingTimes, Picture = picture }, nameof(AddWeighingSnapPictureCommand));
        }
    }

    public class ShipPaperLogic : LogicBase, IShipPaperLogic
    {
    }

    public class WeighingApplicationLogic : LogicBase, IWeighingApplicationLogic
    {
        private readonly IUpdateRepository<EntryApplication> _entryApplications;

        public WeighingApplicationLogic(IUpdateRepository<EntryApplication> entryApplications)
        {
            _entryApplications = entryApplications;
        }

        /// <summary>
        /// The supply period of a plate: the days of its latest entry application, and its company.
        /// </summary>
        public void GetSupplyPeriodByPlateNo(string plateNo, out DateTime? startDate, out DateTime? endDate, out int? companyId, out string companyName)
        {
            var application = _entryApplications.Find(
                "Id=(select max(EntryApplicationId) from EntryApplicationPlate where PlateNo=@plateNo)", new { plateNo }).FirstOrDefault();
            startDate = application?.EntryDate;
            // Days counts the entry day itself, and a value of 0 or less is taken as one day.
            // Entry on day 10 with Days 3 ends on day 12, and with Days 0 it ends on day 10.
            endDate = application?.EntryDate.AddDays(Math.Max(application.Days, 1) - 1);
            companyId = application?.CompanyId;
            companyName = application?.CompanyName;
        }
    }
}

/*
 * Maintains weighbridges and their equipment, printers and radiation products. Weighbridges,
 * printers and products go through TableLogic's Inserted, Updated, Stored and Deleted. Equipment
 * rows are written directly through their own repository and recorded here. Deleting a weighbridge
 * also deletes its equipment rows. A printer may name a weighbridge, which must then exist.
 */
using System;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WeighbridgeManagementLogic : TableLogic<Weighbridge>, IWeighbridgeManagementLogic
    {
        private readonly IUpdateRepository<WeighbridgeEquipment> _equipments;

        public WeighbridgeManagementLogic(IUpdateRepository<Weighbridge> weighbridges, IUpdateRepository<WeighbridgeEquipment> equipments)
            : base(weighbridges, "地磅不存在")
        {
            _equipments = equipments;
        }

        public int Add(AddWeighbridgeCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "地磅名称不能为空");
            return Inserted(command.CopyTo(new Weighbridge { CreateTime = DateTime.Now }), command);
        }

        public void Update(UpdateWeighbridgeCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "地磅名称不能为空");
            // Stored loads the existing row, so CopyTo writes the command's values onto it before
            // Updated saves it.
            Updated(command.CopyTo(Stored(command.Id)), command);
        }

        public void DeleteById(int id)
        {
            // The weighbridge's equipment rows are deleted after the weighbridge itself. Printers
            // that name it are not touched here.
            Deleted(id, "DeleteWeighbridge");
            _equipments.Execute("delete from WeighbridgeEquipment where WeighbridgeId=@id", new { id });
        }

        private WeighbridgeEquipment CheckEquipment(AddWeighbridgeEquipmentCommand command, WeighbridgeEquipment equipment)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "设备名称不能为空");
            // Called only for its lookup: the weighbridge the equipment names must exist, and the
            // row returned is not used.
            Stored(command.WeighbridgeId);
            // AddEquipment passes a new equipment and UpdateEquipment a stored one, so both go
            // through the same name and weighbridge checks.
            return command.CopyTo(equipment);
        }

        public int AddEquipment(AddWeighbridgeEquipmentCommand command)
        {
            var id = (int)_equipments.Insert(CheckEquipment(command, new WeighbridgeEquipment()));
            Record(command);
            return id;
        }

        public void UpdateEquipment(UpdateWeighbridgeEquipmentCommand command)
        {
            var equipment = _equipments.Get(command?.Id ?? 0);
            Require(equipment != null, "地磅设备不存在");
            _equipments.Update(CheckEquipment(command, equipment));
            Record(command);
        }

        public void DeleteEquipmentById(int id)
        {
            // The count Delete returns shows whether a row existed, so no separate lookup is made
            // and a count of 0 is refused.
            Require(_equipments.Delete(id) > 0, "地磅设备不存在");
            Record(id, "DeleteWeighbridgeEquipment");
        }
    }

    public class PrinterManagementLogic : TableLogic<Printer>, IPrinterManagementLogic
    {
        private readonly IUpdateRepository<Weighbridge> _weighbridges;

        public PrinterManagementLogic(IUpdateRepository<Printer> printers, IUpdateRepository<Weighbridge> weighbridges) : base(printers, "打印机不存在")
        {
            _weighbridges = weighbridges;
        }

        private Printer Check(AddPrinterCommand command, Printer printer)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "打印机名称不能为空");
            // A printer may have no weighbridge, but one that is given must exist.
            Require(command.WeighbridgeId == null || _weighbridges.Get(command.WeighbridgeId) != null, "地磅不存在");
            return command.CopyTo(printer);
        }

        public int Add(AddPrinterCommand command) => Inserted(Check(command, new Printer()), command);

        public void Update(UpdatePrinterCommand command) => Updated(Check(command, Stored(command?.Id ?? 0)), command);

        public void DeleteById(int id) => Deleted(id, "DeletePrinter");
    }

    public class RadiationProductLogic : TableLogic<RadiationProduct>, IRadiationProductLogic
    {
        public RadiationProductLogic(IUpdateRepository<RadiationProduct> products) : base(products, "放射源产品不存在") { }

        public void AddRadiationProduct(RadiationProductCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.ProductName), "产品名称不能为空");
            Inserted(command.CopyTo(new RadiationProduct { CreateTime = DateTime.Now }), command);
        }

        public void RemoveRadiationProduct(int id) => Deleted(id, "RemoveRadiationProduct");
    }
}

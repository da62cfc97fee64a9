using System;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class WeighbridgeManagementLogic : LogicBase, IWeighbridgeManagementLogic
    {
        private readonly IUpdateRepository<Weighbridge> _weighbridges;
        private readonly IUpdateRepository<WeighbridgeEquipment> _equipments;

        public WeighbridgeManagementLogic(IUpdateRepository<Weighbridge> weighbridges, IUpdateRepository<WeighbridgeEquipment> equipments)
        {
            _weighbridges = weighbridges;
            _equipments = equipments;
        }

        public int Add(AddWeighbridgeCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "地磅名称不能为空");
            var id = (int)_weighbridges.Insert(command.CopyTo(new Weighbridge { CreateTime = DateTime.Now }));
            Record(command);
            return id;
        }

        public void Update(UpdateWeighbridgeCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "地磅名称不能为空");
            var weighbridge = _weighbridges.Get(command.Id);
            Require(weighbridge != null, "地磅不存在");
            _weighbridges.Update(command.CopyTo(weighbridge));
            Record(command);
        }

        /// <summary>
        /// Deletes the weighbridge with its equipment.
        /// </summary>
        public void DeleteById(int id)
        {
            Require(_weighbridges.Delete(id) > 0, "地磅不存在");
            _equipments.Execute("delete from WeighbridgeEquipment where WeighbridgeId=@id", new { id });
            Record(id.ToString(), "DeleteWeighbridge");
        }

        private WeighbridgeEquipment CheckEquipment(AddWeighbridgeEquipmentCommand command, WeighbridgeEquipment equipment)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "设备名称不能为空");
            Require(_weighbridges.Get(command.WeighbridgeId) != null, "地磅不存在");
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
            Require(_equipments.Delete(id) > 0, "地磅设备不存在");
            Record(id.ToString(), "DeleteWeighbridgeEquipment");
        }
    }

    public class PrinterManagementLogic : LogicBase, IPrinterManagementLogic
    {
        private readonly IUpdateRepository<Printer> _printers;
        private readonly IUpdateRepository<Weighbridge> _weighbridges;

        public PrinterManagementLogic(IUpdateRepository<Printer> printers, IUpdateRepository<Weighbridge> weighbridges)
        {
            _printers = printers;
            _weighbridges = weighbridges;
        }

        private Printer Check(AddPrinterCommand command, Printer printer)
        {
            Require(!string.IsNullOrWhiteSpace(command?.Name), "打印机名称不能为空");
            Require(command.WeighbridgeId == null || _weighbridges.Get(command.WeighbridgeId) != null, "地磅不存在");
            return command.CopyTo(printer);
        }

        public int Add(AddPrinterCommand command)
        {
            var id = (int)_printers.Insert(Check(command, new Printer()));
            Record(command);
            return id;
        }

        public void Update(UpdatePrinterCommand command)
        {
            var printer = _printers.Get(command?.Id ?? 0);
            Require(printer != null, "打印机不存在");
            _printers.Update(Check(command, printer));
            Record(command);
        }

        public void DeleteById(int id)
        {
            Require(_printers.Delete(id) > 0, "打印机不存在");
            Record(id.ToString(), "DeletePrinter");
        }
    }

    public class RadiationProductLogic : LogicBase, IRadiationProductLogic
    {
        private readonly IUpdateRepository<RadiationProduct> _products;

        public RadiationProductLogic(IUpdateRepository<RadiationProduct> products)
        {
            _products = products;
        }

        public void AddRadiationProduct(RadiationProductCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command?.ProductName), "产品名称不能为空");
            _products.Insert(command.CopyTo(new RadiationProduct { CreateTime = DateTime.Now }));
            Record(command);
        }

        public void RemoveRadiationProduct(int id)
        {
            Require(_products.Delete(id) > 0, "放射源产品不存在");
            Record(id.ToString(), "RemoveRadiationProduct");
        }
    }
}

using System;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement
{
    /// <summary>地磅. IsUsing and PendingRequest (what the API asks and the terminal has not done yet) are
    /// the state the on-site terminal reads; Location is a WeighbridgeLocation dictionary code.</summary>
    public class Weighbridge
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Location { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public bool IsUsing { get; set; } = true;
        public string PendingRequest { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>地磅设备 (camera, LED screen, light curtain ...)</summary>
    public class WeighbridgeEquipment
    {
        public int Id { get; set; }
        public int WeighbridgeId { get; set; }
        public string Name { get; set; }
        public string DeviceType { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class Printer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? WeighbridgeId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>需检测放射源的产品</summary>
    public class RadiationProduct
    {
        public int Id { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
    }
}

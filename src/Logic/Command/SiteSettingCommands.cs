/*
 * Plain request objects carrying the fields for creating and editing site settings: companies,
 * admittance windows, system parameters, weighing settings, weighbridges with their devices and
 * printers, and radiation products. Each Update* type derives from its Add* type, so it carries
 * every add field plus the Id of the row to change, and a field added to an Add* type reaches its
 * update as well. The types hold no logic and check nothing. Defaults are the only values they set
 * themselves.
 */
using System;
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.Entities.Enums;

namespace NordeFen.UnattendedWeighing.Logic.Command
{
    public class AddCompanyCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateCompanyCommand : AddCompanyCommand { public int Id { get; set; } }

    public class AddAdmittanceCommand
    {
        /// <summary>
        /// Both bounds are nullable TimeSpan values, so a request may leave either one unset.
        /// Nothing here checks that StartTime comes before EndTime.
        /// </summary>
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateAdmittanceCommand : AddAdmittanceCommand { public int Id { get; set; } }

    public class SystemParametersCommand
    {
        public string SiteName { get; set; }
        public int TareValidDays { get; set; }
        public int WeighingIntervalMinutes { get; set; }
        public int QueueCallCount { get; set; }
        public int EntryValidHours { get; set; }
    }

    public class WeighingSettingCommand
    {
        public WeighbridgeType Type { get; set; }
        /// <summary>
        /// A single setting request can name several weighbridges. The list may be null or empty
        /// and may repeat Ids, since nothing here checks it.
        /// </summary>
        public List<int> WeighbridgeIds { get; set; }
        public bool IsCheckRadiation { get; set; }
        public bool IsNeedSignature { get; set; }
        public bool IsPrint { get; set; }
        public decimal? MaxWeight { get; set; }
    }

    public class AddWeighbridgeCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Defaults to Network, so a request that omits ConnectionType still carries a defined
        /// value. Port is nullable and may stay unset alongside it.
        /// </summary>
        public ConnectionType ConnectionType { get; set; } = ConnectionType.Network;
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateWeighbridgeCommand : AddWeighbridgeCommand { public int Id { get; set; } }

    public class AddWeighbridgeEquipmentCommand
    {
        public int WeighbridgeId { get; set; }
        public string Name { get; set; }
        public string DeviceType { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class UpdateWeighbridgeEquipmentCommand : AddWeighbridgeEquipmentCommand { public int Id { get; set; } }

    public class AddPrinterCommand
    {
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a printer can be sent without a weighbridge.
        /// </summary>
        public int? WeighbridgeId { get; set; }
        public string RemoteHostAddress { get; set; }
        public int? Port { get; set; }
        public string Remark { get; set; }
    }

    public class UpdatePrinterCommand : AddPrinterCommand { public int Id { get; set; } }

    public class RadiationProductCommand
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string Remark { get; set; }
    }
}

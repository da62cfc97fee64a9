/*
 * Declares the site setting data shapes. Most are empty subclasses of entities or of
 * WeighingSettingCommand that give each a view model name; the rest are the multiple-choice items
 * used to pick weighbridges for each weighbridge type.
 */
using System.Collections.Generic;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;

namespace NordeFen.UnattendedWeighing.QueryService.ViewModel
{
    public class CompanyViewModel : Company { }

    public class CompanyPaginationViewModel : PagedCollection<CompanyViewModel> { }

    /// <summary>An item of a multiple-choice list</summary>
    public class DropDownForMultipleChoiceViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AdmissionTimePeriodViewModel : AdmittanceSetting { }

    public class SystemParametersViewModel : SystemParameters { }

    public class WeighingSettingPageViewModel
    {
        public WeighbridgeType Type { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// Each WeighbridgeForSelectViewModel brings an int Id and a Name through
        /// DropDownForMultipleChoiceViewModel. The list has no initializer and is null until set.
        /// </summary>
        public List<WeighbridgeForSelectViewModel> Weighbridges { get; set; }
    }

    /// <summary>
    /// Derives from a command type in Logic.Command, which is why this file imports that namespace.
    /// </summary>
    public class WeighingSettingViewModel : WeighingSettingCommand { }

    public class WeighbridgeForSelectViewModel : DropDownForMultipleChoiceViewModel { }

    public class WeighbridgePageViewModel : Weighbridge
    {
        public string LocationName { get; set; }
    }

    public class WeighbridgeViewModel : WeighbridgePageViewModel { }

    /// <summary>
    /// Closed over WeighbridgePageViewModel, not WeighbridgeViewModel, so its items are the base
    /// type that carries LocationName.
    /// </summary>
    public class WeighbridgePaginationViewModel : PagedCollection<WeighbridgePageViewModel> { }

    public class WeighbridgeEquipmentPageViewModel : WeighbridgeEquipment
    {
        public string WeighbridgeName { get; set; }
    }

    public class PrinterViewModel : Printer
    {
        public string WeighbridgeName { get; set; }
    }

    public class RadiationProductViewModel : RadiationProduct { }

    public class RadiationProductPaginationViewModel : PagedCollection<RadiationProductViewModel> { }
}

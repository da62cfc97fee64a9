/*
 * Declares the parameter-setting and weighbridge-site contracts; ParameterSettingLogic.cs
 * implements the first four, which cover companies, entry-ban periods, system parameters and
 * weighing settings.
 */
using System.IO;
using NordeFen.UnattendedWeighing.Logic.Command;

namespace NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement
{
    public interface ICompanyLogic
    {
        void Add(AddCompanyCommand command);
        void Update(UpdateCompanyCommand command);
        void Delete(int id);
        /// <summary>
        /// Every row needs a company name; a row without one refuses the file before anything is
        /// inserted.
        /// </summary>
        void Import(Stream stream, string fileName);
    }

    public interface IAdmittanceSettingLogic
    {
        /// <summary>
        /// Returns the id that the repository's Insert produced for the new row.
        /// </summary>
        int Add(AddAdmittanceCommand command);
        void Update(UpdateAdmittanceCommand command);
        void DeleteById(int id);
    }

    public interface ISystemParametersLogic
    {
        /// <summary>
        /// Keeps a single settings row, which the first save inserts and later saves update.
        /// </summary>
        void SaveSystemParameters(SystemParametersCommand command);
    }

    public interface IWeighingSettingLogic
    {
        /// <summary>
        /// There is one setting per weighbridge type, and this call creates it or overwrites it.
        /// </summary>
        void SettingWeighing(WeighingSettingCommand command);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement
{
    public interface IWeighbridgeManagementLogic
    {
        int Add(AddWeighbridgeCommand command);
        void Update(UpdateWeighbridgeCommand command);
        void DeleteById(int id);
        int AddEquipment(AddWeighbridgeEquipmentCommand command);
        void UpdateEquipment(UpdateWeighbridgeEquipmentCommand command);
        void DeleteEquipmentById(int id);
    }

    public interface IPrinterManagementLogic
    {
        int Add(AddPrinterCommand command);
        void Update(UpdatePrinterCommand command);
        void DeleteById(int id);
    }

    public interface IRadiationProductLogic
    {
        void AddRadiationProduct(RadiationProductCommand command);
        void RemoveRadiationProduct(int id);
    }
}

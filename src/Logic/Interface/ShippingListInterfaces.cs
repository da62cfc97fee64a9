/*
 * Declares the shipping-list and weighbridge-operation contracts: scale and weighbridge status
 * changes, manual weighing, weigh applications from WeChat users, raster and weight overrides, and
 * edits to recorded weighing data.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO;

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface IShippingListLogic
    {
        void TestGenerateOrder(int shippingListId);
    }
}

namespace NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement
{
    public interface ISquadCenterLogic
    {
        void ChangeScale(ChangeScaleCommand command);
        void ChangeWeighbridgeUsingStatus(ChangeWeighbridgeUsingStatusCommand command);
        ManualWeighingDto ManualWeighing(ManualWeighingCommand command);
        /// <summary>
        /// The WeChat user id is passed beside the command rather than inside it, and the call
        /// returns an int.
        /// </summary>
        int AddShippingList(int weChatUserId, AddWeighApplicationCommand command);
        void IgnoreRaster(int weighbridgeId);
        void ForceGetWeight(int weighbridgeId);
    }

    public interface IWeighingDataModifyLogic
    {
        void ModifyWeighingData(ModifyWeighingDataCommand command);
        void InvalidWeighingData(int shippingListId);
    }
}

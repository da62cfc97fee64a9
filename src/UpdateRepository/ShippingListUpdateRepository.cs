/*
 * Declares the write repository for shipping lists, which adds nothing to the generic operations
 * on the ShippingList table.
 */
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement;

namespace NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement
{
    public interface IShippingListUpdateRepository : IUpdateRepository<ShippingList>
    {
    }
}

namespace NordeFen.UnattendedWeighing.UpdateRepository
{
    public class ShippingListUpdateRepository : UpdateRepository<ShippingList>, IShippingListUpdateRepository
    {
    }
}

/*
 * Declares the ERP contract the logic layer calls: attendance sync, a shipping list's
 * transportation bills, weight and delivery confirmations, and weighing data written back, keyed
 * by shipping-list or aggregate ids.
 */
using System;
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    /// <summary>Writes to the ERP.</summary>
    public interface IErpLogic
    {
        void SyncAttendance();
        IEnumerable<TransportationBill> QueryShipBills(int? shippingListId);
        void ConfirmWeight(int? shippingListId);
        void DeliverAndReceiveConfirm(string shippingListAggregateRootId, int? type);
        void SyncErpWeightScale(Guid aggregateRootId);
        void RewriteWeighingDataToErp(int shippingListId);
    }
}

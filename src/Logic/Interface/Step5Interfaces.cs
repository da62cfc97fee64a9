using System;
using System.Collections.Generic;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;

namespace NordeFen.UnattendedWeighing.Logic.Interface
{
    public interface IEnterpriseWeChatLogic
    {
        void EnterpriseWeChatInsert(EnterpriseWeChatEditCommand command);
        void EnterpriseWeChatUpdate(EnterpriseWeChatEditCommand command);
        int CreatePermissions(EditEnterpriseDepartmentCommand command);
        void EnterpriseWeChatDepartmentInsert(int permissionsId, string deptNo);
        void EnterpriseWeChatDepartmentDelete(int permissionsId, string deptNo);
    }

    public partial interface IErpLogic
    {
        IEnumerable<TransportationBill> QueryShipBills(int? shippingListId);
        void ConfirmWeight(int? shippingListId);
        void DeliverAndReceiveConfirm(string shippingListAggregateRootId, int? type);
        void SyncErpWeightScale(Guid aggregateRootId);
        void RewriteWeighingDataToErp(int shippingListId);
    }
}

/*
 * Pushes shipping-list weights and confirmations to the ERP's weight-scale rows, links ERP ship
 * papers to lists, and sends pending attendance records. Every write-back goes through WriteBack:
 * it fills the ERP row from the list, applies an optional change such as a confirmation flag,
 * saves the row, then stamps and saves the list. Each public method therefore only finds its list
 * and adds its own check or change. Lists are found by numeric Id or by aggregate root Id. A
 * missing list raises KeyNotFoundException, not a Require failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.Proxy.Models.Transportation;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>
    /// The shipping lists' look-ups in and write-backs to the ERP (its SLSM weight-scale middle table),
    /// and the gate attendance sent to it. The site weighs in kg; the ERP keeps tonnes.
    /// </summary>
    public class ErpLogic : LogicBase, IErpLogic
    {
        private readonly IShippingListUpdateRepository _shippingLists;
        private readonly IUpdateRepository<ShippingListShipPaper> _shipPapers;
        private readonly IUpdateRepository<AttendanceRecord> _attendanceRecords;
        private readonly IErpProxy _erp;

        public ErpLogic(IShippingListUpdateRepository shippingLists, IUpdateRepository<ShippingListShipPaper> shipPapers,
            IUpdateRepository<AttendanceRecord> attendanceRecords, IErpProxy erp)
        {
            _shippingLists = shippingLists;
            _shipPapers = shipPapers;
            _attendanceRecords = attendanceRecords;
            _erp = erp;
        }

        /// <summary>Writes the attendance records not yet sent into the ERP and marks them sent.</summary>
        public void SyncAttendance()
        {
            // Reads the unsent rows once and later marks exactly those Ids. A record added between
            // the read and the update stays unsent for a later call.
            var records = _attendanceRecords.Find("IsSynced=0");
            if (records.Count == 0)
                return;
            _erp.InsertAttendanceRecords(records);
            // Records are marked sent only after InsertAttendanceRecords returns, so a failing ERP
            // insert leaves them unsent. SyncTime comes from the database's now(), not the server
            // clock.
            _attendanceRecords.Execute("update AttendanceRecord set IsSynced=1, SyncTime=now() where Id in @Ids", new { Ids = records.Select(r => r.Id) });
            Record(string.Join(",", records.Select(r => r.Id)), "SyncAttendance");
        }

        private ShippingList GetShippingList(int? shippingListId)
        {
            Require(shippingListId.HasValue, "派车单ID不能为空");
            return _shippingLists.Get(shippingListId.Value) ?? throw new KeyNotFoundException("派车单不存在");
        }

        private ShippingList GetShippingList(string aggregateRootId) =>
            _shippingLists.Find("AggregateRootId=@aggregateRootId", new { aggregateRootId }).FirstOrDefault() ?? throw new KeyNotFoundException("派车单不存在");

        public IEnumerable<TransportationBill> QueryShipBills(int? shippingListId)
        {
            var shippingList = GetShippingList(shippingListId);
            // Returns only the papers with the latest link time. ConfirmWeight gives all papers
            // from one call the same LinkTime, so papers from an earlier confirmation stay stored
            // but are no longer returned.
            var nos = _shipPapers.Find("ShippingListId=@Id and LinkTime=(select max(LinkTime) from ShippingListShipPaper where ShippingListId=@Id)",
                new { shippingList.Id }).Select(x => x.ShipPaperNo).ToList();
            // A list with no linked paper returns an empty sequence without querying the ERP.
            return nos.Count == 0 ? Enumerable.Empty<TransportationBill>() : _erp.QueryTransportationBills(nos);
        }

        /// <summary>
        /// Links the ERP ship papers of the weighed list's plate, takes their net weight as its ERP net weight and writes it back, confirmed.
        /// </summary>
        public void ConfirmWeight(int? shippingListId)
        {
            var shippingList = GetShippingList(shippingListId);
            Require(shippingList.Status == ShippingListStatus.Completed, "派车单未完成称重");
            var shipments = _erp.QueryShipment(shippingList.PlateNo);
            var now = DateTime.Now;
            // All papers from this call share one timestamp. That shared time is what lets
            // QueryShipBills pick out the latest batch.
            shipments.ForEach(x => _shipPapers.Insert(new ShippingListShipPaper { ShippingListId = shippingList.Id, ShipPaperNo = x.No, LinkTime = now }));
            // With no papers, ErpNetWeight keeps its earlier value. Otherwise the papers' net
            // weights, given as text in tonnes with null read as 0, are summed and multiplied by
            // 1000. For example, 1.25 and 0.5 give 1750. Text that does not parse makes
            // decimal.Parse throw before anything is written back.
            if (shipments.Count > 0)
                shippingList.ErpNetWeight = shipments.Sum(x => decimal.Parse(x.TotalNetWeight ?? "0", CultureInfo.InvariantCulture)) * 1000;
            WriteBack(shippingList, scale => scale.IsConfirmed = true);
            Record(new { shippingListId, ShipPaperNos = shipments.Select(x => x.No) }, "ConfirmWeight");
        }

        /// <summary>
        /// The deliverer's (type 1) or receiver's (type 2) confirmation.
        /// </summary>
        public void DeliverAndReceiveConfirm(string shippingListAggregateRootId, int? type)
        {
            Require(type == 1 || type == 2, "确认类型不正确");
            var shippingList = GetShippingList(shippingListAggregateRootId);
            // Type 1 stamps the deliver time and type 2 the receive time. The other timestamp
            // keeps its value.
            if (type == 1)
                shippingList.DeliverConfirmTime = DateTime.Now;
            else
                shippingList.ReceiveConfirmTime = DateTime.Now;
            // The |= operator can only set a flag. A receive confirmation therefore leaves an
            // earlier deliver flag in the ERP row set, and a deliver confirmation leaves an
            // earlier receive flag set.
            WriteBack(shippingList, scale => { scale.IsDelivered |= type == 1; scale.IsReceived |= type == 2; });
            Record(new { shippingListAggregateRootId, type }, "DeliverAndReceiveConfirm");
        }

        public void SyncErpWeightScale(Guid aggregateRootId)
        {
            WriteBack(GetShippingList(aggregateRootId.ToString()));
            Record(aggregateRootId.ToString(), "SyncErpWeightScale");
        }

        public void RewriteWeighingDataToErp(int shippingListId)
        {
            var shippingList = GetShippingList(shippingListId);
            // Any status except Invalid may be written back, including a list that has only its
            // first weight.
            Require(shippingList.Status != ShippingListStatus.Invalid, "派车单已作废");
            WriteBack(shippingList);
            Record(shippingListId.ToString(), "RewriteWeighingDataToErp");
        }

        /// <summary>
        /// Writes the list's goods and weights over its row of the weight-scale table; the row's confirmations stay unless change sets them.
        /// </summary>
        private void WriteBack(ShippingList shippingList, Action<ErpSLSMWeightScale> change = null)
        {
            // A list without an aggregate root Id gets a new one here. It is saved with the list
            // at the end, so later calls find the same ERP row.
            if (string.IsNullOrEmpty(shippingList.AggregateRootId))
                shippingList.AggregateRootId = Guid.NewGuid().ToString();
            // The existing ERP row is loaded when there is one, so fields that WriteBack does not
            // set, such as earlier confirmations, keep their values. Otherwise a new row keyed by
            // the aggregate root Id is built.
            var scale = _erp.GetErpSLSMWeightScale(shippingList.AggregateRootId) ?? new ErpSLSMWeightScale { AggregateRootId = shippingList.AggregateRootId };
            var weights = new[] { shippingList.FirstWeight, shippingList.SecondWeight };
            scale.ShippingListId = shippingList.Id;
            scale.CarNo = shippingList.PlateNo;
            scale.ContractNo = shippingList.PurchaseCaseNumber;
            scale.ProductNo = shippingList.ProductCode;
            scale.ProductName = shippingList.ProductName;
            // Gross is the larger weight, whichever weighing came first. Max skips nulls, so a
            // single first weight of 30000 kg gives a gross of 30 t. Weights of 12000 and 30000
            // give a gross of 30 and a tare of 12.
            scale.GrossWeight = weights.Max() / 1000;
            // Min would also skip a null and return the single weight. The Contains check keeps
            // tare null until both weights exist.
            scale.TareWeight = weights.Contains(null) ? null : weights.Min() / 1000;
            scale.NetWeight = shippingList.NetWeight / 1000;
            // Uses the second weighing time when present, otherwise the first.
            scale.WeighTime = shippingList.SecondWeighingTime ?? shippingList.FirstWeighingTime;
            // change runs after the list's fields are copied, so a confirmation flag it sets is
            // part of what gets saved.
            change?.Invoke(scale);
            _erp.SaveErpSLSMWeightScale(scale);
            // The list is saved only after the ERP save. A failing ERP call therefore leaves both
            // the write-back time and any newly made aggregate root Id unsaved.
            shippingList.ErpWriteBackTime = DateTime.Now;
            _shippingLists.Update(shippingList);
        }
    }
}

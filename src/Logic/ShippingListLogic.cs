/*
 * Runs the shipping lists that vehicles are weighed against, together with the weighbridge
 * controls around them. Every path that creates, moves or reweighs a list calls GenerateOrder and
 * then saves the list. GenerateOrder gives a list without a QueueOrder the place after the highest
 * one on its weighbridge. MoveTo and ChangeScale clear QueueOrder first, so a moved list is queued
 * afresh at its new weighbridge. Active is the shared gate that loads a list and refuses missing
 * or invalid ones, and completed ones unless they are allowed. Weighbridge requests are only
 * written to the weighbridge's own row.
 */
using System;
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Entities.WeChat;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Command.Weixin;
using NordeFen.UnattendedWeighing.Logic.DTO;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement;

namespace NordeFen.UnattendedWeighing.Logic
{
    /// <summary>
    /// Shipping lists, the squad centre and weighing corrections. The queue of a weighbridge: each
    /// active shipping list on it has a QueueOrder, the next one after the highest of that weighbridge.
    /// </summary>
    public class ShippingListLogic : LogicBase, IShippingListLogic, ISquadCenterLogic, IWeighingDataModifyLogic
    {
        private readonly IShippingListUpdateRepository _shippingLists;
        private readonly IUpdateRepository<Weighbridge> _weighbridges;
        private readonly IUpdateRepository<WeChatUser> _weChatUsers;

        public ShippingListLogic(IShippingListUpdateRepository shippingLists, IUpdateRepository<Weighbridge> weighbridges,
            IUpdateRepository<WeChatUser> weChatUsers)
        {
            _shippingLists = shippingLists;
            _weighbridges = weighbridges;
            _weChatUsers = weChatUsers;
        }

        /// <summary>
        /// Runs the ordering step without any weighing. A list that already holds a QueueOrder
        /// keeps it, but it is still saved and recorded.
        /// </summary>
        public void TestGenerateOrder(int shippingListId)
        {
            var shippingList = Active(shippingListId);
            GenerateOrder(shippingList);
            _shippingLists.Update(shippingList);
            Record(new { shippingListId, shippingList.QueueOrder }, "GenerateQueueOrder");
        }

        public void ChangeScale(ChangeScaleCommand command)
        {
            Require(command != null && command.WeighbridgeId != command.TargetWeighbridgeId, "请选择另一台地磅");
            // Called only for its lookup: the source weighbridge must exist but may be out of use,
            // while the target must also be in use.
            Weighbridge(command.WeighbridgeId);
            Require(Weighbridge(command.TargetWeighbridgeId).IsUsing, "目标地磅未在使用中");
            // Lists in status 1 or 2 move in their old queue order, with unordered ones last and
            // ties broken by Id. Each is saved before the next is ordered, so each one takes the
            // next number on the target and their relative order is kept behind lists already
            // queued there. For example, with a target maximum of 4, moved orders 2, 5 and null
            // become 5, 6 and 7.
            foreach (var shippingList in _shippingLists.Find("WeighbridgeId=@WeighbridgeId and Status in (1,2) order by QueueOrder is null, QueueOrder, Id",
                new { command.WeighbridgeId }))
            {
                shippingList.WeighbridgeId = command.TargetWeighbridgeId;
                shippingList.QueueOrder = null;
                GenerateOrder(shippingList);
                _shippingLists.Update(shippingList);
            }
            Record(command);
        }

        public void ChangeWeighbridgeUsingStatus(ChangeWeighbridgeUsingStatusCommand command)
        {
            Require(command != null, "参数不能为空");
            var weighbridge = Weighbridge(command.WeighbridgeId);
            weighbridge.IsUsing = command.IsUsing;
            _weighbridges.Update(weighbridge);
            Record(command);
        }

        public ManualWeighingDto ManualWeighing(ManualWeighingCommand command)
        {
            Require(command != null && command.Weight > 0, "重量必须大于0");
            var shippingList = Active(command.ShippingListId);
            MoveTo(shippingList, command.WeighbridgeId);
            // The value Weigh returns goes back to the caller as WeighingTimes. A missing
            // WeighingTime falls back to the server clock.
            var times = shippingList.Weigh(command.Weight, command.WeighingTime ?? DateTime.Now);
            // Runs after Weigh. If Weigh leaves the list completed, GenerateOrder changes nothing.
            // Otherwise a list that MoveTo stripped of its order gets the last place on its new
            // weighbridge.
            GenerateOrder(shippingList);
            _shippingLists.Update(shippingList);
            Record(command);
            return shippingList.CopyTo(new ManualWeighingDto { ShippingListId = shippingList.Id, WeighingTimes = times });
        }

        public int AddShippingList(int weChatUserId, AddWeighApplicationCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.PlateNo), "车牌号不能为空");
            Require(Enum.IsDefined(typeof(WeighbridgeType), command.WeighingType), "地磅类型不正确");
            Require(_weChatUsers.Get(weChatUserId) != null, "微信用户不存在");
            Require(Weighbridge(command.WeighbridgeId).IsUsing, "地磅未在使用中");
            // One open list per plate: a plate that already has any list in status 1 or 2 is
            // refused.
            Require(!_shippingLists.Find("PlateNo=@PlateNo and Status in (1,2)", new { command.PlateNo }).Any(), "该车辆已有未完成的派车单");
            var shippingList = command.CopyTo(new ShippingList
            {
                AggregateRootId = Guid.NewGuid().ToString(),
                WeChatUserId = weChatUserId,
                WeighbridgeId = command.WeighbridgeId,
                Creator = CurrentLoginName,
                CreateTime = DateTime.Now
            });
            // Set after CopyTo, so the stored plate is the trimmed one whatever CopyTo put there.
            shippingList.PlateNo = command.PlateNo.Trim();
            // The order is set before the insert, so the list is already queued when it is first
            // saved. On a weighbridge with no ordered lists it gets 1.
            GenerateOrder(shippingList);
            var id = (int)_shippingLists.Insert(shippingList);
            Record(command);
            return id;
        }

        public void IgnoreRaster(int weighbridgeId) => Request(weighbridgeId, "IgnoreRaster");

        public void ForceGetWeight(int weighbridgeId) => Request(weighbridgeId, "ForceGetWeight");

        /// <summary>Leaves the request on the weighbridge's row, where its terminal reads it.</summary>
        private void Request(int weighbridgeId, string request)
        {
            var weighbridge = Weighbridge(weighbridgeId);
            // Only one request is held at a time: a new one overwrites whatever PendingRequest
            // contained.
            weighbridge.PendingRequest = request;
            _weighbridges.Update(weighbridge);
            Record(new { weighbridgeId }, request);
        }

        public void ModifyWeighingData(ModifyWeighingDataCommand command)
        {
            Require(command != null, "参数不能为空");
            Require(command.FirstWeight == null || command.FirstWeight > 0, "一次重量必须大于0");
            Require(command.SecondWeight == null || command.SecondWeight > 0, "二次重量必须大于0");
            // A null weight clears that weighing, and a second weight needs a first. So (null, 30)
            // is refused, while (50, null) keeps only the first weighing.
            Require(command.FirstWeight != null || command.SecondWeight == null, "没有一次重量时不能有二次重量");
            // Unlike ManualWeighing, this allows completed lists to be corrected; invalid ones are
            // still refused.
            var shippingList = Active(command.ShippingListId, true);
            MoveTo(shippingList, command.WeighbridgeId);
            shippingList.FirstWeight = command.FirstWeight;
            shippingList.SecondWeight = command.SecondWeight;
            // A weighing that is kept keeps its old time, and only a newly given one is stamped
            // with the current time. Clearing a weight clears its time too.
            shippingList.FirstWeighingTime = command.FirstWeight == null ? (DateTime?)null : shippingList.FirstWeighingTime ?? DateTime.Now;
            shippingList.SecondWeighingTime = command.SecondWeight == null ? (DateTime?)null : shippingList.SecondWeighingTime ?? DateTime.Now;
            shippingList.Remark = command.Remark ?? shippingList.Remark;
            // Called only after both weights and both times are set, so it works from the
            // corrected values.
            shippingList.Follow();
            // If the correction leaves the list completed, its order is kept. Otherwise a list
            // without an order, such as one MoveTo just moved, is queued last.
            GenerateOrder(shippingList);
            _shippingLists.Update(shippingList);
            Record(command);
        }

        public void InvalidWeighingData(int shippingListId)
        {
            var shippingList = Active(shippingListId, true);
            shippingList.Status = ShippingListStatus.Invalid;
            // Clearing QueueOrder takes the list out of the queue. The other lists keep their
            // numbers, so the queue can be left with a gap.
            shippingList.QueueOrder = null;
            _shippingLists.Update(shippingList);
            Record(new { shippingListId }, "InvalidWeighingData");
        }

        /// <summary>Puts the list on another weighbridge, where it has no place in the queue yet.</summary>
        private void MoveTo(ShippingList shippingList, int? weighbridgeId)
        {
            // With no id, or the list's own weighbridge, the list keeps its weighbridge and its
            // place; any other target must exist.
            if (weighbridgeId == null || weighbridgeId == shippingList.WeighbridgeId)
                return;
            shippingList.WeighbridgeId = Weighbridge(weighbridgeId.Value).Id;
            shippingList.QueueOrder = null;
        }

        /// <summary>Gives a shipping list not yet completed that has no place in its weighbridge's queue the last one.</summary>
        private void GenerateOrder(ShippingList shippingList)
        {
            if (shippingList.Status == ShippingListStatus.Completed)
                return;
            Require(shippingList.WeighbridgeId != null, "派车单未指定地磅");
            // Max counts every list on the weighbridge that has an order, whatever its status. An
            // empty set gives null, which ?? 0 turns into a first order of 1. Orders 3, 7 and 4
            // give 8.
            if (shippingList.QueueOrder == null)
                shippingList.QueueOrder = (_shippingLists.Find("WeighbridgeId=@WeighbridgeId and QueueOrder is not null",
                    new { shippingList.WeighbridgeId }).Max(x => x.QueueOrder) ?? 0) + 1;
        }

        /// <summary>Refuses a missing shipping list, or one done with (completed unless allowCompleted, or invalid).</summary>
        private ShippingList Active(int id, bool allowCompleted = false)
        {
            // An unknown id throws ArgumentException directly, while the two status rules go
            // through Require.
            var shippingList = _shippingLists.Get(id) ?? throw new ArgumentException("派车单不存在");
            Require(shippingList.Status != ShippingListStatus.Invalid, "派车单已作废");
            Require(allowCompleted || shippingList.Status != ShippingListStatus.Completed, "派车单已完成称重");
            return shippingList;
        }

        private Weighbridge Weighbridge(int id) => _weighbridges.Get(id) ?? throw new ArgumentException("地磅不存在");
    }
}

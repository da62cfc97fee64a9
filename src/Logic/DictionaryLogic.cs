/*
 * Creates, edits and deletes dictionary items, and creates a dictionary type together with its
 * first item. Every write first runs Require checks: codes and names must be non-blank, the type
 * or item must exist as needed, and a Code may not repeat within its DictType. Each write then
 * stores the row and ends with Record of the request. AddNewType writes the type row before the
 * item row.
 */
using System.Linq;
using NordeFen.UnattendedWeighing.Entities;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class DictionaryLogic : LogicBase, IDictionaryLogic
    {
        private readonly IUpdateRepository<DictType> _types;
        private readonly IUpdateRepository<DictionaryItem> _items;

        public DictionaryLogic(IUpdateRepository<DictType> types, IUpdateRepository<DictionaryItem> items)
        {
            _types = types;
            _items = items;
        }

        public void AddNewType(DictionaryAddCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.DictType) && !string.IsNullOrWhiteSpace(command.TypeName), "字典类型和类型名称不能为空");
            Require(!_types.Find("Type=@DictType", new { command.DictType }).Any(), "字典类型已存在");
            // CheckItem runs before the type insert, so a blank or duplicate item stops the call
            // before any row is written. Without this order, a type row could be left behind with
            // no item.
            CheckItem(command);
            _types.Insert(new DictType { Type = command.DictType, TypeName = command.TypeName, Remark = command.TypeRemark });
            InsertItem(command);
        }

        public void AddDictionary(DictionaryAddCommand command)
        {
            // The type must already exist here. A blank DictType matches no row and fails the same
            // check.
            Require(command != null && _types.Find("Type=@DictType", new { command.DictType }).Any(), "字典类型不存在");
            CheckItem(command);
            InsertItem(command);
        }

        private void CheckItem(DictionaryAddCommand command)
        {
            Require(!string.IsNullOrWhiteSpace(command.Code) && !string.IsNullOrWhiteSpace(command.Name), "字典编码和名称不能为空");
            // Codes are unique per DictType, not across the table. The same Code may appear under
            // two different types.
            Require(!_items.Find("DictType=@DictType and Code=@Code", new { command.DictType, command.Code }).Any(), "字典编码已存在");
        }

        private void InsertItem(DictionaryAddCommand command)
        {
            _items.Insert(new DictionaryItem { DictType = command.DictType, Code = command.Code, Name = command.Name, Sort = command.Sort, Remark = command.Remark });
            Record(command);
        }

        public bool Update(DictionaryEditCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Code) && !string.IsNullOrWhiteSpace(command.Name), "字典编码和名称不能为空");
            var item = _items.Get(command.Id);
            Require(item != null, "字典不存在");
            // Id<>@Id excludes the item itself, so saving an item with its Code unchanged passes.
            // The DictType compared is the stored one, not one taken from the request.
            Require(!_items.Find("DictType=@DictType and Code=@Code and Id<>@Id", new { item.DictType, command.Code, command.Id }).Any(), "字典编码已存在");
            item.Code = command.Code;
            item.Name = command.Name;
            item.Sort = command.Sort;
            item.Remark = command.Remark;
            _items.Update(item);
            Record(command);
            return true;
        }

        public void Delete(string dictId)
        {
            // A non-numeric id and an unknown id both fail with the same missing-item message.
            Require(int.TryParse(dictId, out var id) && _items.Get(id) != null, "字典不存在");
            _items.Delete(id);
            Record(dictId, "DeleteDictionary");
        }
    }
}

/*
 * Validates and stores the functions of a parent-child tree, whose entries carry a URL, icon, sort
 * order and menu flag, and logs every change through Record. Add and Update share Fill to copy a
 * command onto the entity. Delete refuses a function that still has children and removes its role
 * links first.
 */
using System.Linq;
using NordeFen.UnattendedWeighing.Entities.Membership;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;

namespace NordeFen.UnattendedWeighing.Logic
{
    public class FunctionLogic : LogicBase, IFunctionLogic
    {
        private readonly IUpdateRepository<Function> _functions;

        public FunctionLogic(IUpdateRepository<Function> functions)
        {
            _functions = functions;
        }

        public void Add(AddFunctionCommand command)
        {
            // Require throws at the first rule that fails, so once this line passes, the later
            // lines can read command without a null check.
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "功能名称不能为空");
            Require(string.IsNullOrEmpty(command.ParentId) || _functions.Get(command.ParentId) != null, "上级功能不存在");
            var function = new Function();
            Fill(function, command);
            _functions.Insert(function);
            Record(command);
        }

        public void Update(UpdateFunctionCommand command)
        {
            Require(command != null && !string.IsNullOrWhiteSpace(command.Name), "功能名称不能为空");
            var function = _functions.Get(command.Id ?? "");
            Require(function != null, "功能不存在");
            // A function can't name itself as its parent, and a parent it names must exist; an
            // empty ParentId means a top-level function.
            Require(command.ParentId != command.Id && (string.IsNullOrEmpty(command.ParentId) || _functions.Get(command.ParentId) != null), "上级功能不存在");
            Fill(function, command);
            _functions.Update(function);
            Record(command);
        }

        private static void Fill(Function function, AddFunctionCommand command)
        {
            function.Name = command.Name;
            function.Code = command.Code;
            // An empty ParentId is stored as null, so every top-level function holds null rather
            // than a mix of null and empty text.
            function.ParentId = string.IsNullOrEmpty(command.ParentId) ? null : command.ParentId;
            function.Url = command.Url;
            function.Icon = command.Icon;
            function.Sort = command.Sort;
            function.IsMenu = command.IsMenu;
            function.Remark = command.Remark;
        }

        public void Delete(string functionId)
        {
            Require(_functions.Get(functionId) != null, "功能不存在");
            Require(!_functions.Find("ParentId=@functionId", new { functionId }).Any(), "请先删除下级功能");
            // The RoleFunction rows are removed before the function, so no role keeps a link to
            // the deleted id.
            _functions.Execute("delete from RoleFunction where FunctionId=@functionId", new { functionId });
            _functions.Delete(functionId);
            Record(functionId, "DeleteFunction");
        }
    }
}

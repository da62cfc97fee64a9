/*
 * Serves enterprise WeChat records and the ERP departments assigned to them. GetDepartments builds
 * a department tree from the flat ERP list: a child's DeptNo is its parent's DeptNo plus one
 * character. It marks the departments already granted to a permission record. Paging can filter by
 * company name, which ERP resolves to department numbers. Saving a record either inserts or
 * updates it. UpdateEnterpriseDepartment brings the stored department links in line with a
 * submitted list.
 */
using NordeFen.UnattendedWeighing.Logic;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.Proxy.Models;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using Senparc.CO2NET.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    public class EnterpriseWeChatController : BaseApiController
    {
        private readonly IEnterpriseWeChatQueryService _EnterpriseWeChatQueryService;
        private readonly IEnterpriseWeChatLogic _EnterpriseWeChatLogic;
        private readonly IErpProxy _erpProxy;

        public EnterpriseWeChatController(IEnterpriseWeChatQueryService _EnterpriseWeChatQueryService, IEnterpriseWeChatLogic _EnterpriseWeChatLogic, IErpProxy _erpProxy)
        {
            this._EnterpriseWeChatQueryService = _EnterpriseWeChatQueryService;
            this._EnterpriseWeChatLogic = _EnterpriseWeChatLogic;
            this._erpProxy = _erpProxy;
        }

        /// <summary>
        /// Recursively attaches every department whose DeptNo is exactly one character longer than
        /// the node's key and starts with that key, so tree depth follows DeptNo length. For key
        /// "1", "12" becomes a child while "123" is reached later in the recursion under "12". Each
        /// call scans the whole list, and the node's children list must already exist.
        /// </summary>
        public void AddChildren(TreeViewModel treeViewModels, int len, List<ErpDepartmentInfo> departmentList, List<string> getDepNoById)
        {
            var keylen = treeViewModels.key.Length;
            for (var i = 0; i < departmentList.Count; i++)
            {
                if (departmentList[i].DeptNo.Length == keylen + 1 && departmentList[i].DeptNo.Substring(0, keylen).Equals(treeViewModels.key))
                {
                    TreeViewModel treeViewModel = new TreeViewModel();
                    treeViewModel.expanded = false;
                    treeViewModel.folder = true;
                    treeViewModel.key = departmentList[i].DeptNo;
                    treeViewModel.title = departmentList[i].DeptName;
                    treeViewModel.selected = false;
                    treeViewModel.unselectable = false;
                    treeViewModel.unselectableStatus = false;
                    // A department is pre-selected when its number appears in getDepNoById,
                    // compared by exact string equality.
                    getDepNoById.ForEach(z =>
                    {
                        if (z.Equals(departmentList[i].DeptNo))
                        {
                            treeViewModel.selected = true;
                        }

                    });
                    // Created before recursing because the recursive call adds grandchildren into
                    // this list.
                    treeViewModel.children = new List<TreeViewModel>();
                    AddChildren(treeViewModel, len + 1, departmentList, getDepNoById);
                    treeViewModels.children.Add(treeViewModel);
                }

            }
        }
        /// <summary>
        /// Returns the full department tree plus the numbers already granted to permission record
        /// Id, so a client can render those nodes checked.
        /// </summary>
        [Route("api/EnterpriseWeChat/departments/{Id}")]
        [HttpPost]
        public EnterprisePowerViewModel GetDepartments(int Id)
        {
            // The cast requires the proxy to return an actual List at runtime; any other sequence
            // type throws InvalidCastException.
            var departmentList = (List<ErpDepartmentInfo>)_erpProxy.QueryDepartmentInfos();

            var getDepNoById = _EnterpriseWeChatQueryService.getDepNoById(Id);
            var treeViewModels = new List<TreeViewModel>();

            // Only top-level nodes are built here; AddChildren fills deeper levels from each
            // root's own key length, so a two-character root still gets three-character children.
            var AllDepartmentInfos = GetRootDepartment(departmentList);
            AllDepartmentInfos.ForEach(x =>
            {
                TreeViewModel treeViewModel = new TreeViewModel { expanded = false, folder = true, key = x.DeptNo, title = x.DeptName, selected = false, unselectable = false, unselectableStatus = false, children = new List<TreeViewModel>() };
                getDepNoById.ForEach(z =>
                {
                    if (z.Equals(x.DeptNo))
                    {
                        treeViewModel.selected = true;
                    }
                });
                treeViewModels.Add(treeViewModel);

            });
            foreach (TreeViewModel viewModel in treeViewModels)
            {
                AddChildren(viewModel, 2, departmentList, getDepNoById);
            }
            return new EnterprisePowerViewModel
            {
                Tree = treeViewModels,
                list = getDepNoById
            };
        }

        [Route("api/EnterpriseWeChat/pagination")]
        [HttpPost]
        public EnterpriseWeChatPaginationViewModel GetEnterpriseWeChatByPage([FromBody] EnterpriseWeChatByPageDto command)
        {
            // With no company name, deptNos stays empty; otherwise it holds the department numbers
            // the ERP proxy resolves for that name.
            return Execute(() =>
            {
                List<string> deptNos = new List<string>();
                if (!command.CompanyName.IsNullOrEmpty())
                {
                    deptNos = _erpProxy.GetDepartmentNosByName(command.CompanyName);
                }
                return _EnterpriseWeChatQueryService.GetEnterpriseWeChatByPage(command, deptNos);
            });
        }

        [Route("api/EnterpriseWeChat/update")]
        [HttpPost()]
        public bool UpdateEnterpriseWeChat([FromBody] EnterpriseWeChatEditCommand command)
        {
            // Id -1 marks a new record to insert; every other value, including 0, is treated as an
            // existing record. True is returned either way, so failures surface only as
            // exceptions.
            if (command.Id != -1)
            {
                _EnterpriseWeChatLogic.EnterpriseWeChatUpdate(command);
            }
            else
            {
                _EnterpriseWeChatLogic.EnterpriseWeChatInsert(command);
            }
            return true;
        }

        [Route("api/EnterpriseWeChat/updateDepartment")]
        [HttpPost()]
        public void UpdateEnterpriseDepartment([FromBody] EditEnterpriseDepartmentCommand command)
        {
            // The id returned here keys every department insert and delete below, so this call
            // must come first.
            int EnterpriseWeChatPermissionsId = _EnterpriseWeChatLogic.CreatePermissions(command);
            var departmentList = (List<ErpDepartmentInfo>)_erpProxy.QueryDepartmentInfos();
            List<string> departall = new List<string>();
            departmentList.ForEach(x =>
            {
                departall.Add(x.DeptNo);
            });
            List<string> departdelete = new List<string>();
            List<string> commandlist = new List<string>();
            // command.List must not be null, or reading Count throws.
            for (int i=0;i< command.List.Count;i++)
            {
                commandlist.Add(command.List[i]);
            }
            // departdelete collects every ERP department number absent from the request: with ERP
            // numbers 1, 12 and 13 and a request of 12, it holds 1 and 13.
            for(int i=0;i<departall.Count; i++)
            {
                int flag = 0;
                for(int j=0;j< commandlist.Count;j++)
                {
                    if (departall[i].Equals(commandlist[j]))
                    {
                        flag = 1;
                    }
                }
                if (flag == 0)
                {
                    departdelete.Add(departall[i]);
                }
            }
            // A requested department is inserted only when it is not already linked to the
            // permission id, so resubmitting an unchanged selection adds nothing; numbers missing
            // from the ERP list are still inserted.
            commandlist.ForEach(x =>
            {
                if (!Execute(() => _EnterpriseWeChatQueryService.IsEnterpriseWeChatDepartment(EnterpriseWeChatPermissionsId, x)))
                {
                    _EnterpriseWeChatLogic.EnterpriseWeChatDepartmentInsert(EnterpriseWeChatPermissionsId, x);
                }

            });
            // An unrequested ERP department is deleted only if currently linked, so afterwards the
            // stored links for ERP departments match the request.
            departdelete.ForEach(x =>
            {
                if (Execute(() => _EnterpriseWeChatQueryService.IsEnterpriseWeChatDepartment(EnterpriseWeChatPermissionsId, x)))
                {
                    _EnterpriseWeChatLogic.EnterpriseWeChatDepartmentDelete(EnterpriseWeChatPermissionsId, x);
                }
            });
        }
        /// <summary>
        /// 获取根部门
        /// </summary>
        private List<ErpDepartmentInfo> GetRootDepartment(List<ErpDepartmentInfo> allDepartments)
        {
            // One-character numbers are always roots. A two-character number whose one-character
            // parent exists points to a department already in the list, and the All check stops it
            // being added twice. A two-character number without a parent becomes a root itself, so
            // "25" with no "2" shows at top level.
            var rootDeparts = allDepartments.Where(x => x.DeptNo.Length == 1).ToList();
            var AllRootDeparts = allDepartments.Where(x => x.DeptNo.Length == 2).ToList();
            AllRootDeparts.ForEach(x =>
            {
                //找到父节点
                var parent = allDepartments.FirstOrDefault(y => y.DeptNo.Equals(x.DeptNo.Substring(0, 1)));
                if (parent != null)
                {
                    if (rootDeparts.All(y => !y.DeptNo.Equals(parent.DeptNo)))
                    {
                        rootDeparts.Add(parent);
                    }
                }
                else
                {
                    rootDeparts.Add(x);
                }
            });

            return rootDeparts;
        }
    }
}

/*
 * Exposes printer maintenance over HTTP under api/printerManagement. Add, update and delete
 * requests are handed to the printer logic service, and list and single-item reads go to the
 * printer query service. Each action wraps its single service call in the inherited Execute helper
 * and returns whatever that call yields.
 */
using NordeFen.UnattendedWeighing.Entities.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.UnattendedWeighingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using log4net;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.UnattendedWeighingManagement
{
    /// <summary>
    /// 打印机管理控制器
    /// </summary>
    [RoutePrefix("api/printerManagement")]
    public class PrinterManagementController : BaseApiController
    {
        /// <summary>
        /// Write side: receives the add, update and delete calls.
        /// </summary>
        private readonly IPrinterManagementLogic _printerManagementLogic;
        /// <summary>
        /// Read side: serves the list and by-id lookups.
        /// </summary>
        private readonly IPrinterManagementQueryService _printerManagementQueryService;

        /// <summary>
        /// Both services are supplied through the constructor and are readonly, so they cannot be
        /// swapped after construction.
        /// </summary>
        public PrinterManagementController(
            IPrinterManagementLogic printerManagementLogic,
            IPrinterManagementQueryService printerManagementQueryService
        )
        {
            _printerManagementLogic = printerManagementLogic;
            _printerManagementQueryService = printerManagementQueryService;
        }

        /// <summary>
        /// 新增打印机
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("add"), HttpPost]
        public int Add(AddPrinterCommand command)
        {
            // The command is a complex type, so Web API binds it from the request body even
            // without FromBody. The int from the logic's Add is passed straight back to the
            // caller.
            return Execute(() => _printerManagementLogic.Add(command));
        }

        /// <summary>
        /// 编辑打印机
        /// </summary>
        /// <param name="command">命令</param>
        /// <returns></returns>
        [Route("update"), HttpPost]
        public void Update(UpdatePrinterCommand command)
        {
            Execute(() => _printerManagementLogic.Update(command));
        }

        /// <summary>
        /// 删除打印机
        /// </summary>
        /// <param name="id">打印机Id</param>
        /// <returns></returns>
        [Route("delete/{id}"), HttpPost]
        public void DeleteById(int id)
        {
            // The id comes from the URL segment in delete/{id}, and deletion is exposed as a POST
            // rather than a DELETE.
            Execute(() => _printerManagementLogic.DeleteById(id));
        }

        /// <summary>
        /// 获取所有打印机
        /// </summary>
        /// <param name="name">打印机名称</param>
        /// <returns></returns>
        [Route("getAllPrinter"), HttpGet]
        public IList<PrinterViewModel> GetAllPrinter(string name = null)
        {
            // name is an optional query-string value that is null when omitted, and it is
            // forwarded unchanged to the query service.
            return Execute(() => _printerManagementQueryService.GetAllPrinter(name));
        }

        /// <summary>
        /// 根据Id获取打印机列表中的打印机
        /// </summary>
        /// <param name="id">打印机Id</param>
        /// <returns></returns>
        [Route("getPrinterById/{id}"), HttpGet]
        public PrinterViewModel GetPrinterById(int id)
        {
            return Execute(() => _printerManagementQueryService.GetPrinterById(id));
        }
    }
}

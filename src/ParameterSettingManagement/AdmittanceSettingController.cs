/*
 * Exposes admittance settings over HTTP under the api/admittanceSetting prefix. Writes (add,
 * update, delete) go to the injected logic service, and reads of admission time periods go to the
 * separate query service. Every action passes its work to the inherited Execute helper as a
 * lambda. The controller keeps no state beyond the two services it receives through its
 * constructor.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.ParameterSettingManagement
{
    [RoutePrefix("api/admittanceSetting")]
    public class AdmittanceSettingController : BaseApiController
    {
        /// <summary>
        /// Target of all three write actions; neither read action goes through it.
        /// </summary>
        private readonly IAdmittanceSettingLogic _admittanceSettingLogic;
        /// <summary>
        /// Target of both read actions, so commands and queries reach the back end through
        /// different interfaces.
        /// </summary>
        private readonly IAdmittanceSettingQueryService _admittanceSettingQueryService;

        public AdmittanceSettingController(IAdmittanceSettingLogic admittanceSettingLogic, IAdmittanceSettingQueryService admittanceSettingQueryService)
        {
            _admittanceSettingLogic = admittanceSettingLogic;
            _admittanceSettingQueryService = admittanceSettingQueryService;
        }


        /// <summary>
        /// 添加联单出门页面
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("add"), HttpPost]
        public int Add([FromBody]AddAdmittanceCommand command)
        {
            // Returns whatever integer the logic's Add produces, passed back through Execute to
            // the client.
            return Execute(() => _admittanceSettingLogic.Add(command));
        }

        /// <summary>
        /// 修改联单出门页面
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("update"), HttpPost]
        public void Update(UpdateAdmittanceCommand command)
        {
            Execute(() => _admittanceSettingLogic.Update(command));
        }

        /// <summary>
        /// 删除联单出门页面
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("delete/{id}"), HttpPost]
        public void DeleteById(int id)
        {
            // Deletion is reached by POST, with the id taken from the route segment; for example,
            // POST api/admittanceSetting/delete/5 deletes record 5.
            Execute(() => _admittanceSettingLogic.DeleteById(id));
        }

        /// <summary>
        /// 禁止进厂时间
        /// </summary>
        /// <returns></returns>
        [Route("getAllAdmissionTimePeriods"), HttpGet]
        public IList<AdmissionTimePeriodViewModel> GetAllAdmissionTimePeriods()
        {
            // Returns the whole list, with no paging or filter criteria.
            return Execute(() => _admittanceSettingQueryService.GetAllAdmissionTimePeriods());
        }

        /// <summary>
        /// 禁止进厂时间
        /// </summary>
        /// <returns></returns>
        [Route("getAdmissionTimePeriodsById/{id}"), HttpGet]
        public AdmissionTimePeriodViewModel GetAdmissionTimePeriodsById(int id)
        {
            // The id comes from the route; for example, getAdmissionTimePeriodsById/3 looks up
            // record 3.
            return Execute(() => _admittanceSettingQueryService.GetAdmissionTimePeriodsById(id));
        }
    }
}

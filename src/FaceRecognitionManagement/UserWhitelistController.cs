/*
 * Manages the face whitelist under api/userWhitelist. Adding and removing entries go through the
 * whitelist logic, and paged and single reads go through the whitelist query service. Looking up
 * an effective entry application by ID number goes through the entry application query service.
 * Each action wraps its single call in the inherited Execute helper.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.FaceRecognitionManagement
{
    [RoutePrefix("api/userWhitelist")]
    public class UserWhitelistController : BaseApiController
    {
        private readonly IUserWhitelistLogic _userWhitelistLogic;
        private readonly IUserWhitelistQueryService _userWhitelistQueryService;
        private readonly IEntryApplicationQueryService _entryApplicationQueryService;

        public UserWhitelistController(
            IUserWhitelistLogic userWhitelistLogic,
            IUserWhitelistQueryService userWhitelistQueryService,
            IEntryApplicationQueryService entryApplicationQueryService)
        {
            _userWhitelistLogic = userWhitelistLogic;
            _userWhitelistQueryService = userWhitelistQueryService;
            _entryApplicationQueryService = entryApplicationQueryService;
        }
        /// <summary>
        /// 添加人脸白名单
        /// </summary>
        /// <param name="command">添加人脸白名单</param>
        [Route("addUserWhitelist")]
        [HttpPost]
        public void Add([FromBody] AddUserWhitelistCommand command)
        {
            // The add command is read from the JSON body, and nothing is returned.
            Execute(() => _userWhitelistLogic.Add(command));
        }
        /// <summary>
        /// 移除人脸白名单
        /// </summary>
        /// <param name="id">人脸白名单ID</param>
        [Route("removeUserWhitelist/{id}")]
        [HttpPost]
        public void Remove(int id)
        {
            // Removal is a POST with the id in the URL, for example removeUserWhitelist/3, and it
            // has no body.
            Execute(() => _userWhitelistLogic.Remove(id));
        }
        /// <summary>
        /// 分页查询人脸白名单
        /// </summary>
        /// <returns></returns>
        [Route("getByPage")]
        [HttpPost]
        public UserWhitelistPaginationViewModel GetByPage([FromBody] UserWhitelistPageDto paramsDto)
        {
            return Execute(() =>
            {
                // The block lambda adds no extra step, so this is the same as returning the query
                // result directly.
                return _userWhitelistQueryService.GetByPage(paramsDto);
            });
        }
        /// <summary>
        /// 根据人脸白名单ID查询
        /// </summary>
        /// <param name="id">人脸白名单ID</param>
        /// <returns></returns>
        [Route("getById/{id}")]
        [HttpGet]
        public UserWhitelistViewModel GetById(int id)
        {
            // Looks up one whitelist entry by the integer id taken from the URL.
            return Execute(() => _userWhitelistQueryService.GetById(id));
        }
        /// <summary>
        /// 获取有效入厂或增补申请
        /// </summary>
        /// <param name="idNumber">身份证</param>
        /// <returns></returns>
        [Route("getEffectiveEntryApplicationByIdNumber")]
        [HttpGet]
        public EntryApplicationViewModel GetEffectiveEntryApplicationByIdNumber(string idNumber)
        {
            // idNumber is not in the route template, so Web API binds it from the query string, as
            // in getEffectiveEntryApplicationByIdNumber?idNumber=abc. If that parameter is absent,
            // the string is null.
            return Execute(() => _entryApplicationQueryService.GetEffectiveEntryApplicationByIdNumber(idNumber));
        }
    }
}

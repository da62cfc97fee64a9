/*
 * Serves dictionary data over HTTP. Read endpoints call the injected query service, and write
 * endpoints (add type, add item, edit, delete) call the injected dictionary logic; each call is
 * wrapped in the base controller's Execute. No action carries AllowAnonymous, so the API's normal
 * authorization setup applies to all of them. Some actions share a route template and are told
 * apart only by HTTP verb.
 */
using System.Collections.Generic;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    /// 字典
    /// </summary>
    public class DictionaryController : BaseApiController
    {
        private readonly IDictionaryLogic _dictionaryLogic;
        private readonly IDictionaryQueryService _dictionaryQueryService;

        /// <summary>
        /// Reads and writes live on separate injected objects, so either one can be replaced
        /// without touching the other.
        /// </summary>
        public DictionaryController(IDictionaryQueryService dictionaryQueryService, IDictionaryLogic dictionaryLogic)
        {
            _dictionaryQueryService = dictionaryQueryService;
            _dictionaryLogic = dictionaryLogic;
        }

        /// <summary>
        /// 获取报警字典
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Route("api/dictionarys/type/{type}")]
        [HttpGet]
        public List<DictViewModel> GetAlarmDict(string type)
        {
            return Execute(() => _dictionaryQueryService.GetAlarmDict(type));
        }

        /// <summary>
        /// 控制字典分页
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("api/dictionarys/pagination")]
        [HttpPost]
        public DictionaryPaginationViewModel GetDictionaryByPage([FromBody] DictionaryByPageDto command)
        {
            // Paging uses POST, so the filter and page criteria arrive as a JSON body rather than
            // in the URL.
            return Execute(() => _dictionaryQueryService.GetDictionaryByPage(command));
        }

        /// <summary>
        /// 获取所有字典类型
        /// </summary>
        /// <returns></returns>
        [Route("api/dictionarys/dictTypes/")]
        [HttpGet]
        public List<DictTypeViewModel> GetDictTypes()
        {
            return Execute(() => _dictionaryQueryService.GetDictTypes());
        }

        /// <summary>
        /// 根据类型获取字典备注
        /// </summary>
        /// <returns></returns>
        [Route("api/dictionarys/dictRemark/{dictType}")]
        [HttpGet]
        public string GetRemarkByType(string dictType)
        {
            return Execute(() => _dictionaryQueryService.GetRemarkByType(dictType));
        }

        /// <summary>
        /// 根据字典Id获取字典
        /// </summary>
        /// <param name="dictId"></param>
        /// <returns></returns>
        [Route("api/dictionarys/{dictId}")]
        [HttpGet]
        public DictionaryViewModel GetDictionaryById(int dictId)
        {
            // This action shares the template api/dictionarys/{dictId} with the delete action, and
            // GET selects this one. Here the id binds as an int, whereas delete binds it as a
            // string.
            return Execute(() => _dictionaryQueryService.GetDictionaryById(dictId));
        }

        /// <summary>
        /// 新增字典类型
        /// </summary>
        /// <param name="command"></param>
        [Route("api/dictionarys/newType/")]
        [HttpPost]
        public void AddNewType([FromBody] DictionaryAddCommand command)
        {
            // Both add actions take the same DictionaryAddCommand. Only the route decides whether
            // AddNewType or AddDictionary is called.
            Execute(() => { _dictionaryLogic.AddNewType(command); });
        }

        /// <summary>
        /// 新增字典项
        /// </summary>
        /// <param name="command"></param>
        [Route("api/dictionarys/")]
        [HttpPost]
        public void AddDictionary([FromBody] DictionaryAddCommand command)
        {
            // This POST shares api/dictionarys/ with the PUT edit below, and the verb picks the
            // action.
            Execute(() => { _dictionaryLogic.AddDictionary(command); });
        }

        /// <summary>
        /// 编辑字典
        /// </summary>
        /// <param name="command"></param>
        [Route("api/dictionarys/")]
        [HttpPut]
        public bool EditDictionary([FromBody] DictionaryEditCommand command)
        {
           // The boolean from the logic's Update is returned to the caller as is.
           return Execute(() => _dictionaryLogic.Update(command));
        }

        /// <summary>
        /// 删除字典
        /// </summary>
        /// <param name="dictId"></param>
        [Route("api/dictionarys/{dictId}")]
        [HttpDelete]
        public void DeleteDictionaryById(string dictId)
        {
            // This is the DELETE on the by-id template, and the id is passed to the logic as the
            // raw route string.
            Execute(()=>_dictionaryLogic.Delete(dictId));
        }

    }
}

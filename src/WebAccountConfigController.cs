/*
 * Maintains web account configuration records under the api/webAccountConfig prefix. Paged and
 * by-id reads go to the query service; add, update and delete go to the logic service. Import
 * gathers every uploaded part named File into one memory stream and passes it to the logic layer
 * with the posted file name. Export and template download take a stream from the query service and
 * return it as an xlsx attachment. The two downloads build their response directly, while every
 * other action runs through Execute. Deletes and by-id reads use POST with the id in the route.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.QueryService.DTO;
using NordeFen.UnattendedWeighing.QueryService.Interface;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    [RoutePrefix("api/webAccountConfig")]
    public class WebAccountConfigController : BaseApiController
    {
        private readonly IWebAccountConfigQueryService _webAccountConfigQueryService;
        private readonly IWebAccountConfigLogic _webAccountConfigLogic;
        /// <summary>
        /// The parameters have the same names as the fields, so the this. prefix is what makes each
        /// assignment reach the field instead of the parameter itself.
        /// </summary>
        public WebAccountConfigController(IWebAccountConfigQueryService _webAccountConfigQueryService, IWebAccountConfigLogic _webAccountConfigLogic)
        {
            this._webAccountConfigLogic = _webAccountConfigLogic;
            this._webAccountConfigQueryService = _webAccountConfigQueryService;
        }

        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [Route("getWebAccountConfigByPage")]
        [HttpPost]
        public QueryService.ViewModel.WebAccountConfigPaginationViewModel GetPage(WebAccountConfigByPageDto command)
        {
            return Execute(() => _webAccountConfigQueryService.GetWebAccountConfigPagination(command));
        }


        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="command"></param>
        [Route("updateWebAccountConfig")]
        [HttpPost]
        public void Update(EditWebAccountConfigCommand command)
        {
            Execute(() => _webAccountConfigLogic.UpdateWebAccountConfig(command));
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="command"></param>
        [Route("addWebAccountConfig")]
        [HttpPost]
        public void Add(AddWebAccountConfigCommand command)
        {
            Execute(() => _webAccountConfigLogic.AddWebAccountConfig(command));
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        [Route("deleteWebAccountConfig/{id}")]
        [HttpPost]
        public void Delete(int id)
        {
            Execute(() => _webAccountConfigLogic.DeleteWebAccountConfig(id));
        }


        /// <summary>
        /// 根据 id 查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("getWebAccountConfigById/{id}")]
        [HttpPost]
        public QueryService.ViewModel.WebAccountConfigPageViewModel GetWebAccountConfigById(int id)
        {
            return Execute(() => _webAccountConfigQueryService.GetWebAccountConfigById(id));
        }

        [HttpPost]
        [Route("import")]
        public void Import()
        {
            Execute(() =>
            {
                var request = HttpContext.Current.Request;
                // Path.GetFileName drops any directory part of the posted FileName form field,
                // leaving only the name the logic layer receives.
                string fileName = System.IO.Path.GetFileName(request.Form.Get("FileName"));
                //读取文件
                System.IO.MemoryStream stream = new System.IO.MemoryStream(request.ContentLength);//将文件放入Stream流里面
                // The stream's initial capacity is the request's content length. Every part under
                // the key File is appended in order, so several files become one continuous
                // stream.
                foreach (var file in request.Files.GetMultiple("File"))
                {
                    file.InputStream.CopyTo(stream);
                }
                // Rewinds after copying, since writing left the position at the end and Import
                // would otherwise read nothing.
                stream.Position = 0;
                _webAccountConfigLogic.Import(stream, fileName);
            });
        }


        /// <summary>
        /// 文件下载
        /// </summary>
        /// <returns></returns>
        [Route("exportInfo")]
        [HttpGet]
        public HttpResponseMessage GetExcel()
        {
            // ToArray copies the stream's whole contents regardless of its position, so no rewind
            // is needed before building the body.
            var stream = _webAccountConfigQueryService.GetExcel();
            var result = Request.CreateResponse(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(stream.ToArray());
            // An attachment disposition with the spreadsheet content type makes browsers save the
            // response as a file; no file name is set here.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            result.Content.Headers.ContentType = new MediaTypeHeaderValue(@"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");//指定返回的是一个不能被客户端读取的流，必须被下载
            return result;
        }

        /// <summary>
        /// 文件模板下载
        /// </summary>
        /// <returns></returns>
        [Route("downloadTemplate")]
        [HttpGet]
        public HttpResponseMessage GetTemplate()
        {
            // Same response building as GetExcel, using the template stream from the query
            // service.
            var stream = _webAccountConfigQueryService.GetTemplate();
            var result = Request.CreateResponse(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(stream.ToArray());
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            result.Content.Headers.ContentType = new MediaTypeHeaderValue(@"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");//指定返回的是一个不能被客户端读取的流，必须被下载
            return result;
        }
    }
}

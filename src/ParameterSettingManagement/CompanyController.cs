/*
 * Serves company records over HTTP. Create, update and delete go through the logic service, while
 * paging, detail, WeChat choice lists and Excel downloads come from the query service. Most
 * actions wrap their call in the inherited Execute helper, but the two spreadsheet downloads build
 * an HttpResponseMessage directly, outside that helper. Import does not use model binding: it
 * reads the raw multipart request from HttpContext, joins the uploaded file parts into one stream
 * and hands that stream, with the client-supplied file name, to the logic service. Each route is
 * written out in full because the class has no route prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.ParameterSettingManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.ParameterSettingManagement
{
    public class CompanyController : BaseApiController
    {
        private readonly ICompanyQueryService _companyQueryService;

        private readonly ICompanyLogic _companyLogic;

        /// <summary>
        /// Both services come in through the constructor and are the controller's only state.
        /// </summary>
        public CompanyController(ICompanyQueryService companyQueryService, ICompanyLogic companyLogic)
        {
            _companyQueryService = companyQueryService;

            _companyLogic = companyLogic;
        }

        /// <summary>
        /// 添加单位
        /// </summary>
        /// <param name="command">添加的参数</param>
        [Route("api/companys/add"), HttpPost]
        public void AddCompany(AddCompanyCommand command)
        {
            Execute(() =>
            {
                _companyLogic.Add(command);
            });
        }

        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="command">更新的参数</param>
        [Route("api/companys/update"), HttpPost]
        public void UpdateCompany(UpdateCompanyCommand command)
        {
            Execute(() =>
            {
                _companyLogic.Update(command);
            });
        }

        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="id">ID</param>
        [Route("api/companys/delete/{id}"), HttpPost]
        public void DeleteCompany(int id)
        {
            Execute(() =>
            {
                _companyLogic.Delete(id);
            });
        }

        /// <summary>
        /// 分页获取单位
        /// </summary>
        /// <param name="companyDto">获取单位参数</param>
        [Route("api/companys/pagination"), HttpPost]
        public CompanyPaginationViewModel GetCompaniesByPage([FromBody]CompanyByPageDto companyDto)
        {
            // Paging and filter criteria arrive in the POST body as a CompanyByPageDto, and the
            // query service's result is returned unchanged.
            return Execute(() => _companyQueryService.GetCompanyByPage(companyDto));
        }

        /// <summary>
        /// 根据ID获取单位详情
        /// </summary>
        /// <param name="id">ID</param>
        [Route("api/companys/{id}"), HttpGet]
        public CompanyViewModel GetById(int id)
        {
            return Execute(() => _companyQueryService.GetById(id));
        }

        /// <summary>
        /// 查询微信权限可选择的单位
        /// </summary>

        [Route("api/companys/weChatPermissions"), HttpGet]
        public List<DropDownForMultipleChoiceViewModel> GetCompanysForWeChat()
        {
            return Execute(() => _companyQueryService.GetCompanysForWeChat());
        }

        /// <summary>
        /// 批量导入计量单位
        /// </summary>
        [HttpPost]
        [Route("api/companys/import")]
        public void Import()
        {
            Execute(() =>
            {
                //文件内容
                HttpRequest request = HttpContext.Current.Request;
                //文件名称
                string fileName = Path.GetFileName(request.Form.Get("FileName"));

                // ContentLength, which counts the whole request including form fields, only sets
                // the starting capacity; the stream grows if the files need more room.
                MemoryStream memoryStream = new MemoryStream(request.ContentLength);

                // Every part named File is appended in arrival order, so two uploads end up as one
                // concatenated stream; if no part has that name, the stream stays empty.
                foreach (HttpPostedFile postedFile in request.Files.GetMultiple("File"))
                {
                    postedFile.InputStream.CopyTo(memoryStream);
                }

                // Rewinds to the start, because after the copies the position sits at the end and
                // Import would read nothing.
                memoryStream.Position = 0;

                _companyLogic.Import(memoryStream, fileName);
            });
        }

        /// <summary>
        /// 导出单位信息
        /// </summary>
        [Route("api/companys/exportInfo"), HttpGet]
        public HttpResponseMessage GetExcel()
        {
            var memoryStream = _companyQueryService.GetExcel();

            var response = Request.CreateResponse(HttpStatusCode.OK);

            // ToArray copies the whole buffer no matter where the stream's position is.
            response.Content = new ByteArrayContent(memoryStream.ToArray());

            // Marks the body as a download; no file name is set, so the client chooses one.
            response.Content.Headers.ContentDisposition =
                new ContentDispositionHeaderValue("attachment");

            // The standard MIME type for .xlsx workbooks.
            response.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

            return response;
        }

        /// <summary>
        /// 下载单位导入模板
        /// </summary>
        [Route("api/companys/downloadTemplate"), HttpGet]
        public HttpResponseMessage GetTemplate()
        {
            // Builds the same response shape as GetExcel; only the workbook comes from the
            // template query.
            var memoryStream = _companyQueryService.GetTemplate();

            var response = Request.CreateResponse(HttpStatusCode.OK);

            response.Content = new ByteArrayContent(memoryStream.ToArray());

            response.Content.Headers.ContentDisposition =
                new ContentDispositionHeaderValue("attachment");

            response.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

            return response;
        }
    }
}

/*
 * Serves anonymous image upload and download under the api/erp prefix. Uploads read a posted file
 * into memory and hand it to the file operator. Downloads return stored files as Base64, either
 * one at a time or as a list.
 */
using System.IO;
using System.Web;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using JALNOVO.Common.File;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    [RoutePrefix("api/erp")]
    public class WeChatController : BaseApiController
    {
        private readonly IFileOperator _fileOperator;
        private readonly IFaceLibraryLogic _faceLibraryLogic;

        public WeChatController(IFileOperator fileOperator, IFaceLibraryLogic faceLibraryLogic)
        {
            _fileOperator = fileOperator;
            _faceLibraryLogic = faceLibraryLogic;
        }

        [HttpPost]
        [Route("photo")]
        [AllowAnonymous]
        public string UploadFile(int uploadType)
        {
            // Expects the file under the form key "bytes". The uploadType value comes from the
            // query string and is passed on with the original file name, and the operator's
            // returned string becomes the response.
            var file = HttpContext.Current.Request.Files["bytes"];
            var stream = file.InputStream;
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return _fileOperator.CompressAndUploadImageStreamRefactor(data, file.FileName, uploadType);
        }

        [HttpGet]
        [Route("photo/download")]
        [AllowAnonymous]
        public string DownloadFile(string fileName)
        {
            return System.Convert.ToBase64String(_fileOperator.ReadFileStream(fileName));
        }

        /// <summary>
        /// 批量获取图片信息
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("photo/download/all")]
        [AllowAnonymous]
        public System.Collections.Generic.List<byte[]> DownloadFiles(System.Collections.Generic.List<string> fileNames)
        {
            // The name list is bound from the request body, and each returned byte array
            // serializes as a Base64 string in JSON.
            return _fileOperator.ReadAllFileStream(fileNames);
        }
    }
}

/*
 * Serves face picture library endpoints under api/faceLibrary. Changes of state go to the face
 * library logic: verification, deletion and reissue. Picture lookups, paging and previews go to
 * the face library query service. The list of equipment for a picture comes from the face
 * equipment query service. Every action routes its call through the inherited Execute helper, and
 * the read actions return that helper's result.
 */
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.DTO.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.QueryService.ViewModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using JALNOVO.Common.File;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers.FaceRecognitionManagement
{
    [RoutePrefix("api/faceLibrary")]
    public class FaceLibraryController : BaseApiController
    {
        private readonly IFaceLibraryLogic _faceLibraryLogic;
        private readonly IFaceLibraryQueryService _faceLibraryQueryService;
        private readonly IFaceEquipmentQueryService _faceEquipmentQueryService;
        private readonly IFileOperator _fileOperator;

        public FaceLibraryController(
            IFaceLibraryLogic faceLibraryLogic,
            IFaceLibraryQueryService faceLibraryQueryService,
            IFaceEquipmentQueryService faceEquipmentQueryService,
            IFileOperator fileOperator
            )
        {
            _faceLibraryLogic = faceLibraryLogic;
            _faceLibraryQueryService = faceLibraryQueryService;
            _faceEquipmentQueryService = faceEquipmentQueryService;
            _fileOperator = fileOperator;
        }
        /// <summary>
        /// 校验图片是否存在卡口图片库中并且添加到待比对图片库
        /// </summary>
        /// <param name="command">校验图片</param>
        [Route("verification")]
        [HttpPost]
        public void Verification([FromBody] VerificationFacePhotoCommand command)
        {
            // The command comes from the JSON body, and the action returns no data.
            Execute(() => _faceLibraryLogic.Verification(command));
        }
        /// <summary>
        /// 删除人脸图片
        /// </summary>
        /// <param name="id">人脸图片ID</param>
        [Route("deleteFacePicture/{id}")]
        [HttpPost]
        public void Delete(int id)
        {
            // Deletion is a POST with the picture id in the URL, not an HTTP DELETE, so
            // deleteFacePicture/12 targets id 12.
            Execute(() => _faceLibraryLogic.Delete(id));
        }
        /// <summary>
        /// 根据ID查询人脸图片
        /// </summary>
        /// <param name="id">人脸图片ID</param>
        /// <returns></returns>
        [Route("queryFacePictureById/{id}")]
        [HttpGet]
        public FaceLibraryViewModel QueryById(int id)
        {
            // Reads one picture record by the integer id taken from the URL.
            return Execute(() => _faceLibraryQueryService.QueryById(id));
        }
        /// <summary>
        /// 分页查询人脸图库
        /// </summary>
        /// <param name="paramsDto">查询条件</param>
        /// <returns></returns>
        [Route("queryFacePictureByPage")]
        [HttpPost]
        public FaceLibraryPaginationViewModel QueryByPage([FromBody] FaceLibraryPageDto paramsDto)
        {
            // The block lambda only returns the query result, so it behaves like the expression
            // form used elsewhere.
            return Execute(() =>
            {
                return _faceLibraryQueryService.QueryByPage(paramsDto);
            });
        }
        /// <summary>
        /// 用户图片查询设备
        /// </summary>
        /// <param name="faceId">人脸图片ID</param>
        /// <returns></returns>
        [Route("getEquipmentForFaceLibrary/{faceId}")]
        [HttpGet]
        public IList<EquipmentForFaceLibraryViewModel> GetEquipmentForFaceLibrary(int faceId)
        {
            // The faceId from the URL goes to the equipment query service, not the library
            // service, to list equipment for that picture.
            return Execute(() => _faceEquipmentQueryService.GetEquipmentForFaceLibrary(faceId));
        }
        /// <summary>
        /// 人脸图片预览
        /// </summary>
        /// <param name="id">人脸图片ID</param>
        /// <returns></returns>
        [Route("getFacePicture/{id}")]
        [HttpGet]
        public PictureViewModel GetFacePicture(int id)
        {
            return Execute(() =>
            {
                // The preview comes back as a PictureViewModel object, not as a byte stream with a
                // content type.
                return _faceLibraryQueryService.GetFacePicture(id);
            });
        }
        /// <summary>
        /// 重新下发
        /// </summary>
        /// <param name="faceLibraryId">人脸图片ID</param>
        /// <returns></returns>
        [Route("reissue/{faceLibraryId}")]
        [HttpPost]
        public void Reissue(int faceLibraryId)
        {
            // Reissue takes only the picture id from the URL, for example reissue/5, and hands it
            // to the library logic. No body is read.
            Execute(() => _faceLibraryLogic.Reissue(faceLibraryId));
        }
    }
}

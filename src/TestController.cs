/*
 * Provides manual test endpoints that exercise file storage, access-control, lane, face-library,
 * snapshot and weighbridge logic with fixed sample values. Most actions read the first file of a
 * multipart request into a byte array and rewind the stream. They then either push the bytes
 * through an upload method of the file operator or attach them to a command passed to a logic
 * service. The four upload tests read the stored file back by the name the operator returned and
 * answer with its Base64 text, or with null when no file was posted.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;
using NordeFen.UnattendedWeighing.Entities.Enums;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;
using NordeFen.UnattendedWeighing.Logic.Interface.FaceRecognitionManagement;
using NordeFen.UnattendedWeighing.Logic.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.Proxy;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.LicensePlateRecognitionManagement;
using NordeFen.UnattendedWeighing.UpdateRepository.Interface.WeighbridgeManagement;
using JALNOVO.Common.File;
using JALNOVO.Common.Web;

namespace NordeFen.UnattendedWeighing.Web.API.Controllers
{
    /// <summary>
    ///     测试文件操作
    /// </summary>
    [RoutePrefix("api/testFileOperator")]
    public class TestController : BaseApiController
    {
        private readonly IFileOperator _fileOperator;
        private readonly IAccessControlRecordLogic _accessControlRecordLogic;
        private readonly ILaneRecordLogic _laneRecordLogic;
        private readonly IFaceLibraryLogic _faceLibraryLogic;
        private readonly IWeighingSnapPictureLogic _weighingSnapPictureLogic;
        private readonly IShipPaperLogic _shipPaperLogic;
        private readonly ILaneRecordUpdateRepository _laneRecordUpdateRepository;
        private readonly IWeighingApplicationLogic _weighingApplicationLogic;
        private readonly IShippingListLogic _shippingListLogic;
        private readonly IErpProxy _erpProxy;
        private readonly IShippingListUpdateRepository _shippingListUpdateRepository;

        public TestController(IFileOperator fileOperator, IAccessControlRecordLogic accessControlRecordLogic, ILaneRecordLogic laneRecordLogic, IFaceLibraryLogic faceLibraryLogic, IWeighingSnapPictureLogic weighingSnapPictureLogic, IShipPaperLogic shipPaperLogic, ILaneRecordUpdateRepository laneRecordUpdateRepository, IWeighingApplicationLogic weighingApplicationLogic, IShippingListLogic shippingListLogic, IErpProxy erpProxy, IShippingListUpdateRepository shippingListUpdateRepository)
        {
            _fileOperator = fileOperator;
            _accessControlRecordLogic = accessControlRecordLogic;
            _laneRecordLogic = laneRecordLogic;
            _faceLibraryLogic = faceLibraryLogic;
            _weighingSnapPictureLogic = weighingSnapPictureLogic;
            _shipPaperLogic = shipPaperLogic;
            _laneRecordUpdateRepository = laneRecordUpdateRepository;
            _weighingApplicationLogic = weighingApplicationLogic;
            _shippingListLogic = shippingListLogic;
            _erpProxy = erpProxy;
            _shippingListUpdateRepository = shippingListUpdateRepository;
        }

        [Route("TestUploadSnapFile")]
        [HttpPost]
        public string TestUploadSnapFile()
        {
            // Takes only the first uploaded file; with no files the stream is null and the action
            // returns null without calling storage.
            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                // The buffer is sized to the whole stream length, and the stream is rewound after
                // reading so its position is back at the start for any later reader.
                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                string fileName = Guid.NewGuid() + ".jpg";

                // The name returned by the upload call replaces the generated GUID name, and that
                // returned name is what the read-back below uses.
                fileName = _fileOperator.UploadFileStream(snapImageData, fileName);

                var fileData = _fileOperator.ReadFileStream(fileName);

                // Base64 lets the stored bytes come back as a plain string response.
                return Convert.ToBase64String(fileData);
            }

            return null;
        }

        [Route("TestUploadFaceFile")]
        [HttpPost]
        public string TestUploadFaceFile()
        {
            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                string fileName = Guid.NewGuid() + ".jpg";

                // Same round trip as TestUploadSnapFile, but stored through the face-file upload
                // method.
                fileName = _fileOperator.UploadFaceFileStream(snapImageData, fileName);

                var fileData = _fileOperator.ReadFileStream(fileName);

                return Convert.ToBase64String(fileData);
            }

            return null;
        }

        [Route("TestUploadSignatureFile")]
        [HttpPost]
        public string TestUploadSignatureFile()
        {
            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                string fileName = Guid.NewGuid() + ".jpg";

                // Same round trip, stored through the signature-file upload method.
                fileName = _fileOperator.UploadSignatureFileStream(snapImageData, fileName);

                var fileData = _fileOperator.ReadFileStream(fileName);

                return Convert.ToBase64String(fileData);
            }

            return null;
        }

        [Route("TestCompressAndUploadFile")]
        [HttpPost]
        public string TestCompressAndUploadFile()
        {
            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                string fileName = Guid.NewGuid() + ".jpg";

                // Same round trip through CompressAndUploadImageStream with a third argument of 2;
                // the Base64 answer reflects what that call stored under the returned name rather
                // than the posted bytes directly.
                fileName = _fileOperator.CompressAndUploadImageStream(snapImageData, fileName, 2);

                var fileData = _fileOperator.ReadFileStream(fileName);

                return Convert.ToBase64String(fileData);
            }

            return null;
        }

        [Route("testUploadAccessControlRecord")]
        [HttpPost]
        public void TestUploadAccessControlRecord()
        {
            // The command is built with fixed device, employee and host values before any file is
            // checked; without an uploaded file nothing is sent to the logic service.
            var command = new AddAccessControlRecordCommand
            {
                DeviceId = "51C291B0-DC88-4871-935B-2CEC9DF67D1B",
                EmployeeNo = "test001",
                RecordDate = DateTime.Now,
                RemoteHostAddress = "203.0.113.145"
            };

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                command.PictureData = snapImageData;

                Execute(() => _accessControlRecordLogic.Add(command));
            }
        }

        [Route("testUploadLaneRecord")]
        [HttpPost]
        public void TestUploadLaneRecord()
        {
            // Fixed device, application, employee and plate values; RecordDate is taken from the
            // server clock at request time.
            var command = new AddLaneRecordCommand
            {
                CarNoRecognitionDeviceId = "C70C8EE5-DE39-472A-B146-BCB9BB5B0FD8",
                EntryApplicationId = 16,
                EmployeeNo = "test001",
                RecordDate = DateTime.Now,
                PlateNo = "陕A00001"
            };

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                // The same uploaded image fills both the camera and plate picture fields.
                command.CameraPictureData = snapImageData;
                command.PlateNoPictureData = snapImageData;
                Execute(() => _laneRecordLogic.Add(command));
            }
        }

        [Route("testLaneRecordUpdated")]
        [HttpPost]
        public void TestLaneRecordUpdated()
        {
            // Targets the lane record with the highest Id; First throws if the query returns no
            // rows.
            var laneRecordId = _laneRecordUpdateRepository.Query<int>("SELECT TOP(1) Id FROM LaneRecord ORDER BY Id DESC").First();
            // The update command fills in face-recognition fields (equipment, employee, time) on
            // that existing record; the update runs only when a file is posted.
            var command = new EditLaneRecordCommand
            {
                Id = laneRecordId,
                FaceEquipmentId = new Guid("51C291B0-DC88-4871-935B-2CEC9DF67D1B"),
                EmployeeNo = "000000000000000001",
                FaceRecognitionTime = DateTime.Now
            };

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {

                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                command.FacePictureData = snapImageData;

                Execute(() => _laneRecordLogic.Update(command));
            }
        }

        [Route("testUploadFacePicture")]
        [HttpPost]
        public void TestUploadFacePicture()
        {
            // Face library entry for a fixed WeChat user id.
            var command = new AddFaceLibraryCommand
            {
                WeChatUserId = 32
            };

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {
                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                var fileName = Guid.NewGuid() + ".jpg";

                // Unlike the lane and access tests, the face picture is stored first, and the
                // command carries the name returned by the file operator rather than raw bytes.
                command.FacePicture = _fileOperator.CompressAndUploadImageStream(snapImageData, fileName);

                Execute(() => _faceLibraryLogic.Add(command));
            }
        }

        [Route("testWeighingSnap")]
        [HttpPost]
        public void TestWeighingSnap()
        {
            // Snapshot for a fixed shipping list and first weighing; the raw image bytes go in
            // FileData for the logic service to handle.
            var model = new AddWeighingSnapPictureCommand()
            {
                ShippingListId = 157,
                WeighingTimes = 1,

            };

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {
                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                model.FileData = snapImageData;

                Execute(() => _weighingSnapPictureLogic.Add(model));
            }

        }

        [Route("testSignatureUpload")]
        [HttpPost]
        public void TestSignatureUpload()
        {

            var stream = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0].InputStream : null;

            if (stream != null)
            {
                var snapImageData = new byte[stream.Length];
                stream.Read(snapImageData, 0, snapImageData.Length);
                stream.Seek(0, SeekOrigin.Begin);

                var fileName = Guid.NewGuid() + ".jpg";

                // Stores the image through CompressAndUploadImageStreamRefactor with a third
                // argument of 1; the returned value is discarded and the action returns nothing.
                _fileOperator.CompressAndUploadImageStreamRefactor(snapImageData, fileName, 1);

            }
        }

        [Route("getSupplyPeriodByPlateNo")]
        [HttpPost]
        public void GetSupplyPeriodByPlateNo()
        {
            // Calls the supply-period lookup for a fixed plate and discards all four out values,
            // so the only effect is whatever the call itself does.
            _weighingApplicationLogic.GetSupplyPeriodByPlateNo("鄂A00002", out  _,out  _, out  _, out  _);
        }

        [Route("testQueueOrder/{shippingListId}")]
        [HttpPost]
        public void TestQueueOrder(int shippingListId)
        {
            // Passes the route's shippingListId straight to TestGenerateOrder.
            _shippingListLogic.TestGenerateOrder(shippingListId);
        }

        [Route("testWeighing")]
        [HttpPost]
        public void WeighingTest()
        {
            // Loads a fixed shipping list and runs a weight tolerance check only when its weighing
            // type is HuanKun.
            var shippingList =_shippingListUpdateRepository.Get(693);

            if (shippingList.WeighingType==WeighbridgeType.HuanKun)
            {
                decimal weight=default;
                decimal erpNetWeight=default;

                // Chooses the weight to compare: 1000 for side weighing, otherwise the absolute
                // gap between 2000 and the first weight (a FirstWeight of 500 gives 1500). With
                // neither, isWeight is false and no comparison happens.
                var isWeight = true;
                if (shippingList.IsSideWeighing == 1)
                {
                    weight = 1000;
                }
                else if (shippingList.FirstWeight.HasValue)
                {
                    weight = Math.Abs(2000 - shippingList.FirstWeight.Value);
                }
                else
                {
                    isWeight = false;
                }

                if (isWeight)
                {
                    // ERP shipments for a fixed plate are summed, each TotalNetWeight parsed as a
                    // decimal and multiplied by 1000; decimal.Parse throws if any entry is not
                    // numeric.
                    var shipments=_erpProxy.QueryShipment("粤A00003");
                    if (shipments.Count>0)
                    {
                        shipments.ForEach(x =>
                        {
                            erpNetWeight += decimal.Parse(x.TotalNetWeight)*1000;

                        });

                    }

                    // Relative difference against the local weight, using decimal.MaxValue when
                    // weight is zero so the division cannot fail. Example: weight 1000 and an ERP
                    // total of 1.005 × 1000 = 1005 give 5/1000 = 0.005, above 0.003, so the
                    // message prints. An ERP total of zero skips the message whatever the
                    // difference.
                    var diffWeight=weight==0?decimal.MaxValue:Math.Abs(weight - erpNetWeight)/weight;
                    if (erpNetWeight!=0&&diffWeight>0.003M)
                    {
                      Console.WriteLine("超重");
                    }


                }

            }
        }

    }
}

// Stand-in for JALNOVO.Common.File, the maker's shared file library, which is not published.
// Files (snapshots, faces, signatures) are kept under the folder that the FileStorePath setting of
// Web.config names (relative to the web root), each under a new name that is returned and reads it back.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace JALNOVO.Common.File
{
    public interface IFileOperator
    {
        string UploadFileStream(byte[] data, string fileName);
        string UploadFaceFileStream(byte[] data, string fileName);
        string UploadSignatureFileStream(byte[] data, string fileName);
        string CompressAndUploadImageStream(byte[] data, string fileName, int uploadType = FileOperator.Face);
        string CompressAndUploadImageStreamRefactor(byte[] data, string fileName, int uploadType);
        byte[] ReadFileStream(string fileName);
        List<byte[]> ReadAllFileStream(List<string> fileNames);
    }

    public class FileOperator : IFileOperator
    {
        /// <summary>Upload types: a weighing or access snapshot, a signature, a face picture.</summary>
        public const int Snap = 0, Signature = 1, Face = 2;

        private static readonly string[] Folders = { "snap", "signature", "face" };

        /// <summary>The longest side a compressed image keeps, by upload type.</summary>
        private static readonly int[] MaxSides = { 1280, 600, 640 };

        public string UploadFileStream(byte[] data, string fileName) => Save(data, fileName, Snap);

        public string UploadFaceFileStream(byte[] data, string fileName) => Save(data, fileName, Face);

        public string UploadSignatureFileStream(byte[] data, string fileName) => Save(data, fileName, Signature);

        public string CompressAndUploadImageStream(byte[] data, string fileName, int uploadType = Face)
            => CompressAndUploadImageStreamRefactor(data, fileName, uploadType);

        /// <summary>Scaled down to the type's longest side: a signature stays a PNG (it may be transparent),
        /// other pictures become JPEG of quality 75.</summary>
        public string CompressAndUploadImageStreamRefactor(byte[] data, string fileName, int uploadType)
        {
            if (uploadType < 0 || uploadType >= Folders.Length)
                throw new ArgumentException("上传类型不正确");
            Image image;
            try
            {
                image = Image.FromStream(new MemoryStream(data ?? new byte[0]));
            }
            catch (Exception)
            {
                throw new ArgumentException("上传的文件不是图片");
            }
            var scale = Math.Min(1.0, (double)MaxSides[uploadType] / Math.Max(image.Width, image.Height));
            using (image)
            using (var bitmap = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
            using (var output = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    if (uploadType != Signature)
                        g.Clear(Color.White);
                    g.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
                }
                if (uploadType == Signature)
                    bitmap.Save(output, ImageFormat.Png);
                else
                {
                    var parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, 75L);
                    bitmap.Save(output, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                }
                return Save(output.ToArray(), uploadType == Signature ? ".png" : ".jpg", uploadType);
            }
        }

        /// <summary>A name that leads out of the store names no stored file.</summary>
        public byte[] ReadFileStream(string fileName)
        {
            var path = Path.GetFullPath(PathOf(fileName));
            if (!path.StartsWith(PathOf("") + Path.DirectorySeparatorChar) || !System.IO.File.Exists(path))
                throw new KeyNotFoundException("文件不存在：" + fileName);
            return System.IO.File.ReadAllBytes(path);
        }

        public List<byte[]> ReadAllFileStream(List<string> fileNames) => (fileNames ?? new List<string>()).Select(ReadFileStream).ToList();

        /// <summary>Writes the bytes under the type's folder and the day, with a new name that keeps the
        /// extension of the given file name; returns that name relative to the store.</summary>
        private static string Save(byte[] data, string fileName, int uploadType)
        {
            if (data == null || data.Length == 0)
                throw new ArgumentException("文件内容为空");
            var name = string.Join("/", Folders[uploadType], DateTime.Now.ToString("yyyyMMdd"),
                Guid.NewGuid().ToString("N") + Path.GetExtension(fileName ?? ""));
            var path = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, data);
            return name;
        }

        private static string PathOf(string fileName) => Path.Combine(Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["FileStorePath"] ?? "App_Data/Files")), fileName);
    }
}

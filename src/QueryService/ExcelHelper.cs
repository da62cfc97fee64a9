using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace NordeFen.UnattendedWeighing.QueryService
{
    /// <summary>
    /// Every .xlsx export and import template of the service, and the reading of every import.
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// A workbook of one sheet: the header row, then one row for each item (none for a template).
        /// </summary>
        public static MemoryStream Write(string[] headers, IEnumerable<object[]> rows = null)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Sheet1");
            var all = new[] { headers.Cast<object>().ToArray() }.Concat(rows ?? Enumerable.Empty<object[]>()).ToList();
            for (var r = 0; r < all.Count; r++)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < all[r].Length; c++)
                {
                    var value = all[r][c];
                    var cell = row.CreateCell(c);
                    if (value is DateTime time)
                        cell.SetCellValue(time.ToString("yyyy-MM-dd HH:mm:ss"));
                    else if (value is decimal || value is int || value is double || value is long)
                        cell.SetCellValue(Convert.ToDouble(value));
                    else
                        cell.SetCellValue(value?.ToString() ?? "");
                }
            }
            var stream = new MemoryStream();
            workbook.Write(stream);
            return new MemoryStream(stream.ToArray());
        }

        /// <summary>
        /// The rows under the header row of the first sheet, as text; blank rows are left out.
        /// A stream that is not a workbook is refused.
        /// </summary>
        public static List<string[]> Read(Stream stream)
        {
            IWorkbook workbook;
            try
            {
                workbook = WorkbookFactory.Create(stream);
            }
            catch (Exception)
            {
                throw new ArgumentException("文件不是有效的Excel工作簿");
            }
            var sheet = workbook.GetSheetAt(0);
            var width = sheet.GetRow(sheet.FirstRowNum)?.LastCellNum ?? 0;
            var formatter = new DataFormatter();
            var rows = new List<string[]>();
            for (var r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                var values = Enumerable.Range(0, width).Select(c => row?.GetCell(c) == null ? "" : formatter.FormatCellValue(row.GetCell(c)).Trim()).ToArray();
                if (values.Any(v => v.Length > 0))
                    rows.Add(values);
            }
            return rows;
        }
    }
}

/*
 * Reads a worksheet through EPPlus into a list of T: the title row becomes
 * column-number-to-lowercase-title pairs, BaseReader turns those into property mappings, the data
 * rows are copied as trimmed strings into a DataTable, and each row is parsed on its own task.
 * Rows that convert fully are returned in sheet order; each failing row adds one message to
 * ErrorMessageList, which keeps growing across Read calls on the same instance. The package is
 * opened in a constructor and released by Dispose.
 */
using OfficeOpenXml;
using Torlador.Melbetro.Excel;
using Torlador.Melbetro.Office.Excel.Expressions;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Office.Excel
{
    public class ExcelReader<T> : BaseReader, IDisposable
        where T : class, new()
    {
        private readonly ExcelPackage _package;
        public List<string> ErrorMessageList { get; private set; }

        private ExcelReader()
        {
            ErrorMessageList = new();
        }

        public ExcelReader(string fileName) : this()
        {
            var fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException("File not exits!!!");
            }
            // The package stays open for the reader's lifetime and is released only by Dispose.
            _package = new ExcelPackage(fileInfo);
        }

        public ExcelReader(Stream stream) : this()
        {
            if (stream == null)
            {
                throw new ArgumentException("stream can't be null!!!");
            }
            _package = new ExcelPackage(stream);
        }

        public List<T> Read(MappingProperties<T> mappingProperties)
        {
            return Read(string.Empty, 1, 2, mappingProperties);
        }

        public List<T> Read(MappingProperties<T> mappingProperties, int skipRow)
        {
            // Worksheet rows are 1-based: skipRow 3 reads titles from row 4 and data from row 5.
            return Read(string.Empty, skipRow + 1, skipRow + 2, mappingProperties);
        }

        public List<T> Read(string sheetName, MappingProperties<T> mappingProperties)
        {
            return Read(sheetName, 1, 2, mappingProperties);
        }

        /// <summary>
        /// An empty sheetName picks the first worksheet.
        /// </summary>
        private List<T> Read(string sheetName, int titleIndex, int contentIndex, MappingProperties<T> mappingProperties)
        {
            List<T> result = new();
            var titles = ReadExcelTitle(sheetName, titleIndex);
            var propertiesMapping = BuildMappingHeader(mappingProperties, titles);
            var excelSheet = GetExcelSheet(sheetName);
            // A missing sheet yields an empty list; ReadExcelTitle already returned no titles for
            // it.
            if (excelSheet is null) return result;
            var initObject = new T();
            var dt = ConvertExcelSheetToDataTable(contentIndex, excelSheet, propertiesMapping);
            var tasks = new List<Task<Tuple<bool, T, string>>>();
            foreach (DataRow dataRow in dt.Rows)
            {
                // Each row is parsed on a thread-pool task into its own new T, so the tasks share
                // no object under construction.
                var task = Task.Run(() => ParseObject(dataRow, initObject, propertiesMapping));
                tasks.Add(task);
            }
            // WhenAll returns results in task order, so kept objects and messages follow sheet row
            // order; .Result blocks until all rows finish.
            foreach (var rs in Task.WhenAll(tasks).Result)
            {
                if (rs.Item1)
                {
                    result.Add(rs.Item2);
                }
                else
                {
                    ErrorMessageList.Add(rs.Item3);
                }
            }
            return result;
        }

        private Dictionary<int, string> ReadExcelTitle(string sheetName, int titleIndex)
        {
            var excelSheet = GetExcelSheet(sheetName);
            Dictionary<int, string> colMapping = new();
            if (excelSheet is not null)
            {
                // Dimension is null on an empty sheet, which then yields no titles.
                var totalCol = excelSheet.Dimension?.End.Column ?? 0;
                for (int col = 1; col <= totalCol; col++)
                {
                    var colValue = excelSheet.Cells[titleIndex, col].Value;
                    if (colValue is not null)
                    {
                        // Keys are 1-based column numbers, later used directly as cell column
                        // indexes.
                        colMapping.Add(col, colValue.ToString().ToLower());
                    }
                }
            }
            return colMapping;
        }

        private ExcelWorksheet GetExcelSheet(string sheetName)
        {
            var sheets = _package.Workbook.Worksheets.ToList();
            if (string.IsNullOrEmpty(sheetName))
            {
                return sheets.FirstOrDefault();
            }
            return sheets.FirstOrDefault(p => p.Name == sheetName);
        }

        private DataTable ConvertExcelSheetToDataTable(int rowIndex, ExcelWorksheet worksheet, Dictionary<int, IMappingProperty<T>> propertiesMappings)
        {
            DataTable dataTable = new(worksheet.Name);
            foreach (var tableheader in propertiesMappings.Values)
            {
                // Columns are named by mapping Title, so two mappings with the same title would
                // make Columns.Add throw.
                dataTable.Columns.Add(new DataColumn(tableheader.Title));
            }
            var totalRow = worksheet.Dimension?.End.Row ?? 0;
            // Every row up to the sheet's last used row is added, including blank ones; their
            // cells become empty strings, which ProcessValue leaves unset, so a blank row yields a
            // default T.
            for (; rowIndex <= totalRow; rowIndex++)
            {
                DataRow dataRow = dataTable.NewRow();
                foreach (var property in propertiesMappings)
                {
                    // Interpolation turns a null cell into an empty string before trimming.
                    string cellValue = $"{worksheet.Cells[rowIndex, property.Key].Value}".Trim();
                    dataRow[property.Value.Title] = cellValue;
                }
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        private Tuple<bool, T, string> ParseObject(DataRow dataRow, T initObject, Dictionary<int, IMappingProperty<T>> propertiesMapping)
        {
            var obj = new T();
            foreach (var customProperty in propertiesMapping.Values)
            {
                var cellValue = dataRow[customProperty.Title];
                var result = TryProcessValue($"{cellValue}", customProperty, obj);
                // The first failing property ends the row with a message naming the value, the
                // title and the target type.
                if (!result)
                {
                    return Tuple.Create(false, default(T), $"Process Value:{cellValue} to {customProperty.Title} Type:{customProperty.DataType.Name}");
                }
            }
            return Tuple.Create(true, obj, string.Empty);
        }

        public void Dispose()
        {
            _package?.Dispose();
        }
    }
}

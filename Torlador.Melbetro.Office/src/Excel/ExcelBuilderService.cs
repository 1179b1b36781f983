/*
 * Builds an Excel XML Spreadsheet (SpreadsheetML) workbook as text from DataTables, with an
 * ExcelColumn class for choosing, naming, sizing and typing columns. Calls must come in order:
 * BeginWrite writes the document properties and named styles, AddSheet queues sheets, and EndWrite
 * wraps the header and each sheet's XML in a Workbook element. After that, GetFileBytes,
 * GetFileContent or Save return or write the text. The _is_begin and _is_end flags enforce this
 * order by throwing. BuildSheet turns each queued sheet into Worksheet, Table, Row and Cell
 * elements, escaping all text with SecurityElement.Escape, and a sheet that throws is logged and
 * left out instead of stopping the workbook.
 */
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using System.Text;

namespace Torlador.Melbetro.Office.Excel
{
    using Exception = System.Exception;
    /// <summary>
    /// Excel生成服务
    /// </summary>
    public class ExcelBuilderService
    {
        /// <summary>
        /// Holds the finished document text; it is filled only by EndWrite and read by the three
        /// output methods.
        /// </summary>
        private StringBuilder _content_builder = new();
        /// <summary>
        /// Holds the DocumentProperties and Styles XML that EndWrite copies in after the Workbook
        /// start tag.
        /// </summary>
        private StringBuilder _head_builder = new();
        private bool _is_begin;
        private bool _is_end;
        /// <summary>
        /// Used as a set of worksheet names already written, so BuildSheet can rename duplicates;
        /// only the keys matter, the true values are never read.
        /// </summary>
        private Hashtable _sheetNames = new();
        /// <summary>
        /// Sheets queued by AddSheet; their XML is generated only in EndWrite.
        /// </summary>
        private List<ExcelSheet> _sheet_list = new();
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExcelBuilderService()
        {
        }

        /// <summary>
        /// 开始写入值
        /// </summary>
        public void BeginWrite()
        {
            // Both builders are cleared so repeated BeginWrite calls neither stack headers nor
            // keep an earlier workbook body.
            _head_builder.Clear();
            _content_builder.Clear();
            // The header is rebuilt on each BeginWrite, but the sheet list and used sheet names
            // are never cleared.
            _head_builder.Append("<DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">");
            _head_builder.Append("<Title>Excel表格</Title>");
            _head_builder.Append("<LastAuthor>peltarex.cn</LastAuthor>");
            _head_builder.Append("</DocumentProperties>");
            // The ss:ID values defined here (Default, Date, Number, title, column_header) are
            // referenced by StyleID attributes in BuildSheet, so renaming one requires the
            // matching change there.
            _head_builder.Append("<Styles>");

            //默认样式
            _head_builder.Append("<Style ss:ID=\"Default\" ss:Name=\"Normal\">");
            _head_builder.Append("<Alignment ss:Vertical=\"Center\"/>");
            // CharSet 134 goes with the font name; each style repeats it so all styles share the
            // same font.
            _head_builder.Append("<Font ss:FontName=\"宋体\" x:CharSet=\"134\" ss:Size=\"12\"/>");
            _head_builder.Append("</Style>");

            //日期
            _head_builder.Append("<Style ss:ID=\"Date\" ss:Name=\"Normal\">");
            _head_builder.Append("<Alignment  ss:Horizontal=\"Left\"  ss:Vertical=\"Center\"/>");
            _head_builder.Append("<Font ss:FontName=\"宋体\" x:CharSet=\"134\" ss:Size=\"12\"/>");
            _head_builder.Append("</Style>");

            //数值
            _head_builder.Append("<Style ss:ID=\"Number\" ss:Name=\"Normal\">");
            _head_builder.Append("<Alignment ss:Horizontal=\"Right\"   ss:Vertical=\"Center\"/>");
            _head_builder.Append("<Font ss:FontName=\"宋体\" x:CharSet=\"134\" ss:Size=\"12\"/>");
            _head_builder.Append("</Style>");

            //标题
            _head_builder.Append("<Style ss:ID=\"title\">");
            _head_builder.Append("<Alignment ss:Horizontal=\"Center\"  ss:Vertical=\"Center\"/>");
            _head_builder.Append("<Font ss:FontName=\"宋体\" x:CharSet=\"134\" ss:Size=\"16\"/>");
            _head_builder.Append("</Style>");

            //列标题
            _head_builder.Append("<Style ss:ID=\"column_header\">");
            _head_builder.Append("<Alignment ss:Horizontal=\"Center\"  ss:Vertical=\"Center\"/>");
            _head_builder.Append("<Font ss:FontName=\"宋体\" x:CharSet=\"134\" ss:Size=\"12\"  ss:Bold=\"1\"/>");
            _head_builder.Append("</Style>");

            _head_builder.Append("</Styles>");

            // This flag gates AddSheet and EndWrite; it is never reset.
            _is_begin = true;
        }

        /// <summary>
        /// 添加sheet
        /// </summary>
        public void AddSheet(params ExcelSheet[] excelSheets)
        {
            if (!_is_begin)
            {
                // The message text names BuildSheet, though it is thrown from AddSheet.
                throw new Exception("引用方法BuildSheet前，先引用BeginWrite。");
            }
            // Only references are stored, so changes made to a DataTable between AddSheet and
            // EndWrite appear in the output.
            _sheet_list.AddRange(excelSheets);
        }

        /// <summary>
        /// 添加sheet
        /// </summary>
        public void AddSheet(DataTable dataTable, string title = "无标题", string sheetName = "sheet1", params ExcelColumn[] columns)
        {
            if (!_is_begin)
            {
                throw new Exception("引用方法AddSheet前，先引用BeginWrite。");
            }
            // When no columns are passed, params supplies an empty array, which makes BuildSheet
            // write every table column; the nested AddSheet repeats the BeginWrite check.
            AddSheet(new ExcelSheet { Data = dataTable, Title = title, SheetName = sheetName, Columns = columns });
        }

        /// <summary>
        /// 构建Sheet
        /// </summary>
        private StringBuilder BuildSheet(ExcelSheet sheet)
        {
            var sheetBuilder = new StringBuilder();
            string title = sheet.Title;
            string sheetName = sheet.SheetName;
            var columns = sheet.Columns;
            var table = sheet.Data;
            // Blank names fall back to sheet1 before the duplicate check, so several unnamed
            // sheets compete for the same name.
            if (string.IsNullOrWhiteSpace(sheetName))
            {
                sheetName = "sheet1";
            }
            if (_sheetNames.ContainsKey(sheetName))
            {
                // A duplicate name gets the count of names used so far appended, so the second
                // sheet1 becomes sheet11; that name could also already exist, and then Add below
                // throws.
                sheetName += _sheetNames.Keys.Count;
            }
            sheetBuilder.Append("<Worksheet ss:Name=\""+SecurityElement.Escape(sheetName)+"\">");
            // The name is recorded so later sheets, in this or a later EndWrite, see it as taken;
            // if Add throws, EndWrite catches the exception, logs it and omits this sheet.
            _sheetNames.Add(sheetName, true);

            sheetBuilder.Append("<Table ss:DefaultColumnWidth=\"80\" ss:DefaultRowHeight=\"15.2\">");
            StringBuilder columnBuilder = new();
            StringBuilder headBuilder = new();
            //列头
            headBuilder.Append("<Row ss:StyleID=\"Default\" ss:AutoFitWidth=\"1\" ss:Height=\"22\">");
            // With listed columns, only those are written, in list order; with none, every table
            // column is written in table order under its ColumnName.
            if (columns.Length > 0)
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    var column = columns[i];
                    if (column.Width > 0)
                    {
                        // ss:Index is 1-based, so column i gets i + 1; widths of 0 or less leave
                        // the default width of 80.
                        columnBuilder.Append("<Column ss:Index=\"" + (i + 1) + "\" ss:StyleID=\"Default\" ss:AutoFitWidth=\"0\" ss:Width=\"" + column.Width + "\"/>");
                    }
                    // Stored on the column object and read again in the row loop to write blanks
                    // for columns the table lacks.
                    column.ColumnExist = table.Columns.Contains(column.ColumnName);
                    // Title falls back to ColumnName, so a column given only a name still gets a
                    // header.
                    headBuilder.Append("<Cell ss:StyleID=\"column_header\"><Data ss:Type=\"String\">" + SecurityElement.Escape(column.Title) + "</Data></Cell>");

                }
            }
            else
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    var column = table.Columns[i];
                    headBuilder.Append("<Cell ss:StyleID=\"column_header\"><Data ss:Type=\"String\">" + SecurityElement.Escape(column.ColumnName) + "</Data></Cell>");
                }
            }
            headBuilder.Append("</Row>");
            // Column width elements go before every row, since the Table expects column
            // definitions ahead of its rows.
            sheetBuilder.Append(columnBuilder.ToString());
           
            // A null or empty title leaves out the title row, so the column headers become the
            // first row.
            if (!string.IsNullOrEmpty(title))
            {
                sheetBuilder.Append("<Row ss:Height=\"26\">");
                // MergeAcross is the number of extra cells to span, so a 5-column table merges 4;
                // it counts table columns even when fewer columns are listed.
                sheetBuilder.Append("<Cell ss:StyleID=\"title\" ss:MergeAcross=\"" + (table.Columns.Count - 1) + "\"><Data ss:Type=\"String\">" + SecurityElement.Escape(title) + "</Data></Cell>");
                sheetBuilder.Append("</Row>");
            }
            sheetBuilder.Append(headBuilder.ToString());
            // Each DataRow becomes one Row with a fixed height of 20.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                var row = table.Rows[i];
                sheetBuilder.Append("<Row ss:StyleID=\"Default\" ss:Height=\"20\">");
                if (columns.Length > 0)
                {
                    for (int j = 0; j < columns.Length; j++)
                    {
                        var column = columns[j];
                        // Missing columns and DBNull both give an empty cell so every row keeps
                        // its column positions.
                        if (column.ColumnExist && row[column.ColumnName] != DBNull.Value)
                        {
                            switch (column.DataType)
                            {
                                case ExcelDataType.Link:
                                    // A Link cell uses the same escaped value as both the
                                    // hyperlink target and the text shown.
                                    sheetBuilder.Append("<Cell ss:HRef=\"" + SecurityElement.Escape(row[column.ColumnName].ToString()) + "\"><Data ss:Type=\"String\">" + SecurityElement.Escape(row[column.ColumnName].ToString()) + "</Data></Cell>");
                                    break;
                                case ExcelDataType.Date:
                                    // Dates and numbers are still written as String data; only the
                                    // alignment style differs.
                                    sheetBuilder.Append("<Cell ss:StyleID=\"Date\"><Data ss:Type=\"String\">" + SecurityElement.Escape(row[column.ColumnName].ToString()) + "</Data></Cell>");
                                    break;
                                case ExcelDataType.Number:
                                    sheetBuilder.Append("<Cell ss:StyleID=\"Number\"><Data ss:Type=\"String\">" + SecurityElement.Escape(row[column.ColumnName].ToString()) + "</Data></Cell>");
                                    break;
                                default:
                                    sheetBuilder.Append("<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(row[column.ColumnName].ToString()) + "</Data></Cell>");
                                    break;
                            }
                        }
                        else
                        {
                            sheetBuilder.Append("<Cell><Data ss:Type=\"String\"></Data></Cell>");
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // Cells are read by position here; DBNull converts to an empty string, so
                        // nulls also give blank cells.
                        sheetBuilder.Append("<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(row[j].ToString()) + "</Data></Cell>");
                    }
                }

                sheetBuilder.Append("</Row>");
            }
            sheetBuilder.Append("</Table>");
            sheetBuilder.Append("</Worksheet>");
            return sheetBuilder;
        }

        /// <summary>
        /// 结束写入值
        /// </summary>
        public void EndWrite()
        {
            if (!_is_begin)
            {
                throw new Exception("引用方法EndWrite前，先引用BeginWrite。");
            }
            // The XML declaration and the mso-application instruction must come first so the file
            // opens as a spreadsheet in Excel.
            _content_builder.Append("<?xml version=\"1.0\"?>");
            _content_builder.Append("<?mso-application progid=\"Excel.Sheet\"?>");
            _content_builder.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" ");
            _content_builder.Append("xmlns:o=\"urn:schemas-microsoft-com:office:office\" ");
            _content_builder.Append("xmlns:x=\"urn:schemas-microsoft-com:office:excel\" ");
            _content_builder.Append("xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" ");
            _content_builder.Append("xmlns:html=\"http://www.w3.org/TR/REC-html40\">");
            // The properties and styles must follow the Workbook start tag and come before any
            // Worksheet.
            _content_builder.Append(_head_builder.ToString());

            //构建sheet
            var logger = Containers.ServicesContainer.GetService<ILogService>(new LogService(LogLevel.Warn | LogLevel.Error | LogLevel.Fatal, false));
            logger.BeginCapture(string.Empty);
            // Each sheet is built inside its own try block, so an exception is logged under S5003
            // with its full text and the loop continues without that sheet.
            foreach (var sheet in _sheet_list)
            {
                try
                {
                    var sheetBuilder = BuildSheet(sheet);
                    _content_builder.Append(sheetBuilder.ToString());
                }
                catch (Exception ex)
                {
                    logger.Error<ErrorCodes>(ErrorCodes.S5003, new string[] { ex.ToString() }, DateTime.Now.ToLongTimeStamp(), LogSource.Service);
                }
            }
            // Commits the log entries captured since BeginCapture above.
            logger.CommitCapture();
            // The closing tag is written even when every sheet failed, leaving a workbook with no
            // worksheets.
            _content_builder.Append("</Workbook>");
            // The flag is set even if sheets failed, so the output methods work on whatever was
            // built.
            _is_end = true;
        }

        /// <summary>
        /// 获取文件字节
        /// </summary>
        public byte[] GetFileBytes()
        {
            if (!_is_end)
            {
                throw new Exception("引用方法GetFileBytes前，先引用EndWrite。");
            }
            // GetBytes adds no byte-order mark, matching what Save writes.
            return Encoding.UTF8.GetBytes(_content_builder.ToString());
        }

        /// <summary>
        /// 获取文件内容
        /// </summary>
        public string GetFileContent()
        {
            if (!_is_end)
            {
                throw new Exception("引用方法GetFileContent前，先引用EndWrite。");
            }
            // Returns the same text each time until the next BeginWrite clears the builder.
            return _content_builder.ToString();
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        public void Save(string fileName)
        {
            if (!_is_end)
            {
                throw new Exception("引用方法Save前，先引用EndWrite。");
            }
            // Deleting first makes AppendAllText write a new file instead of adding to an old one.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // Any sheet XML built earlier stays in this string, so Save can be called more than
            // once with different file names.
            string strDATA = _content_builder.ToString();
            // UTF8Encoding(false) writes no byte-order mark, to match the plain XML declaration.
            File.AppendAllText(fileName, strDATA, new UTF8Encoding(false));
        }
    }

    /// <summary>
    /// 列
    /// </summary>
    public class ExcelColumn
    {
        /// <summary>
        /// Title and ColumnName fall back to each other, so setting only one fills both.
        /// </summary>
        private string _title = "";
        private string _column_name = "";
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                // A non-empty _title wins; otherwise the column name is shown, so a column set up
                // with only ColumnName still has a header.
                if (!string.IsNullOrEmpty(_title))
                {
                    return _title;
                }
                return _column_name;
            }
            set
            {
                // Setting Title also fills an empty column name: new ExcelColumn { Title = "Name"
                // } gives ColumnName "Name", and a later ColumnName assignment changes only the
                // name.
                _title = value;
                if (string.IsNullOrEmpty(_column_name))
                {
                    _column_name = value;
                }
            }
        }
        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName
        {
            get
            {
                // A non-empty _column_name wins; otherwise the title is used as the DataTable
                // lookup name.
                if (!string.IsNullOrEmpty(_column_name))
                {
                    return _column_name;
                }
                return _title;
            }
            set
            {
                // Setting ColumnName also fills an empty title; once both are set, each setter
                // changes only its own field.
                _column_name = value;
                if (string.IsNullOrEmpty(_title))
                {
                    _title = value;
                }
            }
        }
        /// <summary>
        /// 列是否存在
        /// </summary>
        public bool ColumnExist { get; internal set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public ExcelDataType DataType { get; set; }
        /// <summary>
        /// 单元格样式
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public decimal Width { get; set; }

        public ExcelColumn()
        {
            // String matches no case in BuildSheet's switch, so the cell is written without a
            // StyleID.
            DataType = ExcelDataType.String;
        }
    }
}

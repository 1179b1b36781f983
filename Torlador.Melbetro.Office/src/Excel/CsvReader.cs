/*
 * Maps delimited text lines onto new T objects: the first line after any skipped rows is a header
 * whose lowercased titles select mappings through BaseReader, and each later non-empty line
 * becomes one object. Lines come either from a file, read once on the first Read and then cached,
 * or from an array given directly. A row is kept only if every mapped cell converts.
 */
using Torlador.Melbetro.Excel;
using Torlador.Melbetro.Office.Excel.Expressions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torlador.Melbetro.Office.Excel
{
    using Exception = System.Exception;
    public class CsvReader<T> : BaseReader
        where T : class, new()
    {
        private readonly string _fileName;
        private string[] _content;

        /// <summary>
        /// Only checks that the file exists; its text is not read until Read.
        /// </summary>
        public CsvReader(string fileName)
        {
            _fileName = fileName;
            var fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
                throw new FileNotFoundException("File not exits!!!");
        }
        public CsvReader(string[] content)
        {
            _content = content;
        }

        public List<T> Read(MappingProperties<T> mappingProperties, params char[] split)
        {
            return Read(mappingProperties, 0, split);
        }

        public List<T> Read(MappingProperties<T> mappingProperties, int skipRows, params char[] split)
        {
            // With no separator passed, cells split on tabs.
            if (!split.Any())
                split = new char[] { '\t' };
            if (_content == null && !string.IsNullOrEmpty(_fileName))
                _content = File.ReadAllText(_fileName).Split('\n');
            if (_content == null)
                throw new Exception("Content Can't be empty!!!");
            // The skip is applied to a copy, so the cached lines stay whole for later Read calls.
            var content = _content.Skip(skipRows).ToArray();
            var mapping = BuildMappingHeader(mappingProperties, () => ReaCSVTitle(content, split));
            List<T> result = new();
            for (int i = 1; i < content.Count(); i++)
            {
                if (!string.IsNullOrEmpty(content[i]))
                {
                    var strRow = content[i].Split(split);
                    T t = new();
                    bool isSuccess = true;
                    // Cells past the header's width or with no mapping are ignored; a short row
                    // leaves the missing properties at their defaults.
                    for (int j = 0; j < strRow.Count(); j++)
                    {
                        if (mapping.ContainsKey(j))
                        {
                            var CustomSendTaskProperty = mapping[j];
                            string cellValue = strRow[j].Replace("\r", "").Trim();
                            // One failing cell leaves the whole row out.
                            isSuccess = TryProcessValue(cellValue, CustomSendTaskProperty, t) && isSuccess;
                        }
                    }
                    if (isSuccess) result.Add(t);
                }
            }
            return result;
        }

        private Dictionary<int, string> ReaCSVTitle(string[] content, params char[] separator)
        {
            Dictionary<int, string> cols = new();
            // Throws when skipping left no lines.
            var strTitle = content[0].Split(separator);
            for (int i = 0; i < strTitle.Count(); i++)
            {
                string sTitle = strTitle[i].Replace("\r", "").Trim().ToLower();
                // Keys are 0-based positions matching the cell index j in Read.
                cols.Add(i, sTitle);
            }
            return cols;
        }
    }
}

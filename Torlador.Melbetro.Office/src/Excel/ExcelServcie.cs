/*
 * Reads and writes workbook files through OLE DB: it lists the tables a workbook exposes, loads
 * one sheet into a DataTable, and inserts a fixed row. Each method opens and disposes its own
 * connection, so calls share no state, and the service declares a per-request lifetime with no
 * monitor info.
 */
using Torlador.Melbetro.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace Torlador.Melbetro.Office.Excel
{
    public class ExcelServcie : BaseService
    {
        public ExcelServcie() : base(false)
        {
        }

        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.InstancePerRequest; } }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }

        public string[] GetSheets(string fileName)
        {
            var tables = new List<string>();
            // Uses the ACE provider, while the other two methods use Jet; HDR=Yes treats the first
            // row as column names.
            using (var odbcConn = new OleDbConnection($"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={fileName};Extended Properties='Excel 8.0;HDR=Yes;IMEX=2'"))
            {
                odbcConn.Open();
                using (var command = odbcConn.CreateCommand())
                {
                    var dtColumns = odbcConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    foreach (DataRow row in dtColumns.Rows)
                    {
                        // Worksheets usually appear here with a trailing $, the form GetDataTable
                        // expects.
                        tables.Add(row["TABLE_NAME"].ToString());
                    }
                }
            }
            return tables.ToArray();
        }

        public DataTable GetDataTable(string fileName, string sheetName)
        {
            DataTable dtTable = default;
            using (var odbcConn = new OleDbConnection($"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={fileName};Extended Properties='Excel 8.0;HDR=Yes;IMEX=2'"))
            {
                odbcConn.Open();
                using (var command = odbcConn.CreateCommand())
                {
                    // Brackets are removed so the name cannot close the bracketed identifier; a
                    // name that already ends in $ is used as given.
                    var safeSheetName = sheetName?.Replace("[", "").Replace("]", "");
                    command.CommandText = "select * from [" + safeSheetName + (safeSheetName != null && safeSheetName.EndsWith("$") ? "" : "$") + "]";
                    var adapter = new OleDbDataAdapter(command);
                    var ds = new DataSet();
                    // The filled table is named after sheetName as given, before bracket removal.
                    adapter.Fill(ds, sheetName);
                    // Copy detaches the table from the DataSet so it outlives the using blocks.
                    dtTable = ds.Tables[0].Copy();
                }
            }
            return dtTable;
        }

        public void Export(string fileName)
        {
            using (var odbcConn = new OleDbConnection($"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={fileName};Extended Properties=Excel 8.0;"))
            {
                odbcConn.Open();
                using (var command = odbcConn.CreateCommand())
                {
                    // Inserts one fixed row into two named columns of Sheet1, so that sheet must
                    // have a header row with those column names.
                    command.CommandText = "insert into [Sheet1$](商户ID,商家名称)values('PELTAREX','示例公司')";
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}

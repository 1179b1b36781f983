/*
 * Holds one worksheet's DataTable, sheet name, title and column definitions; the columns live in a
 * private list exposed only through array copies.
 */
using System.Collections.Generic;
using System.Data;

namespace Torlador.Melbetro.Office.Excel
{
    /// <summary>
    /// 工作表
    /// </summary>
    public class ExcelSheet
    {
        private List<ExcelColumn> _col_list = new();
        /// <summary>
        /// 数据源
        /// </summary>
        public DataTable Data { get; set; }
        /// <summary>
        /// sheet名，及excel表格底部的透明选项卡名称
        /// </summary>
        public string SheetName { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 列集合
        /// </summary>
        public ExcelColumn[] Columns
        {
            get
            {
                return _col_list.ToArray();
            }
            set
            {
                // Clearing first makes assignment replace the list; a null array makes AddRange
                // throw after the list is already emptied.
                _col_list.Clear();
                _col_list.AddRange(value);
            }
        }
    }
}

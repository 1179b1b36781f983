/*
 * Turns DataRow and DataTable contents into JsonObject values, one object per row with one
 * property per column. ToJsonList picks a window of rows and converts each through ToJsonObject
 * with the same naming convention.
 */
using Torlador.Melbetro.Core;
using System.Data;

namespace Torlador.Melbetro.Extensions
{
    /// <summary>
    /// DataRow、DataTable扩展
    /// </summary>
    public static class DataTableExtension
    {
        /// <summary>
        /// DataRow转换为JsonObject，名称按约定可进行驼峰式转换
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="nameFormat">输出JSON对象的属性名称约定类型</param>
        /// <returns></returns>
        public static JsonObject ToJsonObject(this DataRow row, StringFormatType nameFormat = StringFormatType.FirstUpper)
        {
            JsonObject json = null;
            json = new JsonObject("row", nameFormat);
            foreach (DataColumn col in row.Table.Columns)
            {
                // Values are passed to Set exactly as read from the row, so DBNull cells reach Set
                // unchanged.
                json.Set(col.ColumnName, row[col.ColumnName]);
            }
            return json;
        }
        /// <summary>
        /// DataTable转换为List
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="nameFormat">输出JSON对象的属性名称约定类型</param>
        /// <param name="startRowIndex">开始行索引</param>
        /// <param name="length">读取条数</param>
        /// <returns></returns>
        public static List<JsonObject> ToJsonList(this DataTable dt, StringFormatType nameFormat = StringFormatType.FirstUpper
            , int startRowIndex = 0, int length = 0)
        {
            List<JsonObject> rlist = new List<JsonObject>();
            // A null table, a start index at or past the row count, or a negative length each give
            // an empty list.
            if (dt != null)
            {
                if (startRowIndex < dt.Rows.Count)
                {
                    // A length of 0 means every row from the start index: with 10 rows and start 3
                    // it reads rows 3 to 9.
                    int len = length == 0 ? dt.Rows.Count - startRowIndex : length;
                    // The row-count check clips a length that runs past the end: 10 rows with
                    // start 8 and length 5 read rows 8 and 9. startRowIndex must not be negative,
                    // or the row indexer throws.
                    for (int i = 0; i < len && (i + startRowIndex) < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i + startRowIndex];
                        rlist.Add(row.ToJsonObject(nameFormat));
                    }
                }
            }
            return rlist;
        }
    }
}

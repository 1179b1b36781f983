/*
 * Holds one ordering term for a query: a field name and an ascending or descending direction, set
 * once through either constructor and read-only afterwards. The direction is ascending when
 * omitted, and ascending is also the default passed when converting a text direction.
 */
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 排序条件
    /// </summary>
    public class SortCondition
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        public string Field
        {
            get { return _field; }
            private set { _field = value; }
        }
        /// <summary>
        /// 排序类型
        /// </summary>
        public SortType SortType
        {
            get { return _sortType; }
            private set { _sortType = value; }
        }

        private string _field = "";
        private SortType _sortType = SortType.ASC;

        /// <summary>
        /// 排序条件
        /// </summary>
        /// <param name="field">字段名</param>
        /// <param name="type">排序类型</param>
        public SortCondition(string field, SortType type = SortType.ASC)
        {
            Field = field;
            SortType = type;
        }

        /// <summary>
        /// 排序条件
        /// </summary>
        /// <param name="field">字段名</param>
        /// <param name="type">排序类型字符串</param>
        public SortCondition(string field, string type = "asc")
        {
            Field = field;
            // The text direction goes through ConvertTo with SortType.ASC as its default argument;
            // the field name is stored as given, with no trimming or null check.
            SortType = type.ConvertTo<SortType>(SortType.ASC);
        }
    }
}

using Torlador.Melbetro.ORM.BizModel;
using System.Data.Common;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// SqlView 视图表
    /// </summary>
    public class SqlView
    {
        /// <summary>
        /// All SQL and parameters come from this querier; the view only adds a join alias.
        /// </summary>
        private SqlQuerier _querier; // 内部查询对象

        /// <summary>
        /// 视图连接别名
        /// </summary>
        public string Alias { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="querier"></param>
        /// <param name="alias"></param>
        internal SqlView(SqlQuerier querier, string alias)
        {
            _querier = querier;
            Alias = alias;
        }
        /// <summary>
        /// 取DbParameters集合
        /// </summary>
        /// <returns></returns>
        public DbParameter[] GetDbParameters()
        {
            // Parameters must be bound together with the SQL from BuildSql, since both come from
            // the same querier.
            return _querier.GetParameters();
        }
        /// <summary>
        /// 构造Sql语句
        /// </summary>
        public string BuildSql()
        {
            // Produces the view form of the query, meant to be embedded under Alias.
            return _querier.BuildSqlForView();
        }
    }
    /// <summary>
    /// SqlView 视图表
    /// </summary>
    /// <typeparam name="T">表对应的类型</typeparam>
    public class SqlView<T> : SqlView where T : IOperation
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="querier">查询器</param>
        /// <param name="alias">别名</param>
        internal SqlView(SqlQuerier querier, string alias) : base(querier, alias)
        {
        }
    }
}

using System.Collections.Generic;

using System.Data.Common;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// Sql语句
    /// </summary>
    public class SqlCommand
    {
        /// <summary>
        /// 最终sql文本
        /// </summary>
        public string Sql { get; private set; }
        /// <summary>
        /// ADO.NET命令参数集合
        /// </summary>
        public DbParameter[] Parameters => _parameters.ToArray();

        /// <summary>
        /// Parameters returns a new array on every read, so changes to that array are not kept.
        /// </summary>
        private List<DbParameter> _parameters = new List<DbParameter>();

        /// <summary>
        /// Sql语句创建构造函数
        /// </summary>
        public SqlCommand()
        {

        }

        /// <summary>
        /// Sql语句创建构造函数
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="paras">参数</param>
        public SqlCommand(string sql, params DbParameter[] paras)
        {
            this.Sql = sql;
            // A null params array would make AddRange throw; calling with no arguments gives an
            // empty array.
            this._parameters.AddRange(paras);
        }
    }
}

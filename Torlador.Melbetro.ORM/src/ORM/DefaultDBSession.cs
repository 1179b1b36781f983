using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 数据库访问会话：把一个数据库服务（MySqlService、SqliteService、MsSqlServerService...）交给ORM
    /// </summary>
    public class DefaultDBSession : DBSession
    {
        /// <summary>
        /// 构造数据库访问会话
        /// </summary>
        /// <param name="dbService">数据库操作接口</param>
        /// <param name="tableNamePrefix">表名称前缀</param>
        /// <param name="sqlLevel">SQL限制等级</param>
        /// <param name="logService">日志服务</param>
        /// <param name="isDebug">是否调试模式</param>
        public DefaultDBSession(IDatabaseService dbService,
                        string tableNamePrefix = null,
                        SqlRestrictLevel sqlLevel = SqlRestrictLevel.All,
                        ILogService logService = null,
                        bool isDebug = false) : base(dbService, tableNamePrefix, sqlLevel, logService, isDebug)
        {
        }
    }
}

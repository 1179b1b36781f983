using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using System.Data;
using System.Data.Common;


namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库服务接口定义
    /// </summary>
    public interface IDatabaseService: IService, System.IDisposable
    {
        /// <summary>
        /// 获取或设置数据库出现异常时的处理方式。
        /// </summary>
        OperationType ErrorDefaultOperation { get; set; }
        /// <summary>
        /// 限制条数语句的版本
        /// </summary>
        string LimitVersion { get; }
        /// <summary>
        /// 数据库对象名称的括号
        /// </summary>
        string Brackets { get; }
        /// <summary>
        /// 查询语句限制条数的方式
        /// </summary>
        SelectSqlLimitType SelectSqlLimit { get; }
        /// <summary>
        /// 删除语句限制条数的方式
        /// </summary>
        DeleteSqlLimitType DeleteSqlLimit { get; }
        /// <summary>
        /// 自动关闭连接
        /// </summary>
        bool AutoCloseConnection { get; set; }
     
        /// <summary>
        /// 数据库类型
        /// </summary>
        DatabaseType DBType { get; }

        /// <summary>
        /// 标识是否加载了SysDatabase和SysSystemName数据结构后的计算状态
        /// </summary>
        bool IsTimeStamp { get; }
        /// <summary>
        /// 根据目标数据库日期格式化
        /// </summary>
        /// <param name="dateTime">时间类型值</param>
        /// <returns>日期字符串</returns>
        string FormatDate(System.DateTime dateTime);

        #region 数据库连接管理
        /// <summary>
        /// 测试数据库连接
        /// </summary>
        /// <param name="errorInfo">错误信息</param>
        /// <returns>bool</returns>
        bool TestingConnection(ref string errorInfo);
        /// <summary>
        /// 返回数据库连接的可用性
        /// ps.{"--繁忙(正在处理)--", "-------空闲-------", "------已打开的---------" , "------已关闭的---------" }
        /// </summary>
        /// <param name="key">设置为空可以查看所有</param>
        bool IsBusy(string key ="");
        /// <summary>
        /// 返回主机标志
        /// </summary>
        /// <returns>"UserId=user;Password=password;Server=myServerAddress;Database=myDataBase;"</returns>
        string GetHost();
        /// <summary>
        /// GetConnectionString
        /// </summary>
        /// <returns>返回数据库连接字符串</returns>
        string GetConnectionString();
        /// <summary>
        /// 创建一个DbConnection对象，并且将状态设置为打开。
        /// </summary>
        /// <returns>一个已经打开Connection对象</returns>
        IDbConnection CreateConnection();
        /// <summary>
        /// 创建一个DbDataAdapter对象
        /// </summary>
        /// <returns>DbDataAdapter 对象</returns>
        IDbDataAdapter CreateDataAdapter();
        /// <summary>
        /// 获取DataReader对象
        /// </summary>
        /// <param name="commandText">要处理的SQL语句或存储过程名或表格名</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <param name="paras">参数</param>
        /// <returns>IDataReader 对象</returns>
        IDataReader GetDataReader(
            string commandText,
            CommandType commandType = CommandType.Text,
            params DbParameter[] paras);
        /// <summary>
        /// 获取DataAdapter对象
        /// </summary>
        /// <returns>IDbDataAdapter 对象</returns>
        IDbDataAdapter GetDataAdapter();
        /// <summary>
        /// 获取DataAdapter对象
        /// </summary>
        /// <param name="select">查询语句</param>
        /// <param name="delete">删除语句</param>
        /// <param name="insert">插入语句</param>
        /// <param name="update">更新语句</param>
        /// <returns>IDbDataAdapter 对象</returns>
        IDbDataAdapter GetDataAdapter(string select, string delete, string insert, string update);

        #endregion

        #region 参数

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="value">参数值</param>
        /// <returns>DbParameter 对象</returns>
        DbParameter CreateParameter(string name, object value = null);
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="type">数据类型</param>
        /// <param name="value">参数值</param>
        /// <returns>DbParameter 对象</returns>
        DbParameter CreateParameter(string name, DbType type, object value = null);
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="type">数据类型</param>
        /// <param name="size">长度</param>
        /// <param name="value">参数值</param>
        /// <returns>DbParameter 对象</returns>
        DbParameter CreateParameter(string name, DbType type, int size, object value = null);
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="type">数据类型</param>
        /// <param name="size">长度</param>
        /// <param name="sourceColumn">源列名</param>
        /// <param name="value">参数值</param>
        /// <returns>DbParameter 对象</returns>
        DbParameter CreateParameter(string name, DbType type, int size, string sourceColumn, object value = null);

        #endregion

        #region 表和视图

        /// <summary>
        /// 创建数据库表
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="tableSchema">表结构</param>
        /// <param name="tableNamePrefix">表名前缀</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="drop">表已存在时的操作方式</param>
        /// <returns>影响行数</returns>
        int CreateTable(
            System.Action<DbExceptionMessage> exceptionAction,
            TableSchema tableSchema,
            string tableNamePrefix,
            string tableNameSuffix,
            TableExistOperationType drop);
        /// <summary>
        /// 创建视图
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="baseTable">主表</param>
        /// <param name="sbuTables">关联表</param>
        /// <param name="prefix">名称前缀</param>
        /// <param name="drop">视图已存在时的操作方式</param>
        /// <returns>影响行数</returns>
        int CreateView(
            System.Action<DbExceptionMessage> exceptionAction,
            TableSchema baseTable,
            ITable[] sbuTables,
            string prefix,
            TableExistOperationType drop);
        /// <summary>
        /// 创建视图
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="view">视图结构</param>
        /// <param name="prefix">名称前缀</param>
        /// <param name="drop">视图已存在时的操作方式</param>
        /// <returns>影响行数</returns>
        int CreateView(
            System.Action<DbExceptionMessage> exceptionAction,
            TableSchema view,
            string prefix,
            TableExistOperationType drop = TableExistOperationType.Drop);
        /// <summary>
        /// 获取数据库中的表结构
        /// </summary>
        /// <param name="tableNames">表名</param>
        /// <returns>表结构数组</returns>
        TableSchema[] GetDbTableSchemas(params string[] tableNames);
        /// <summary>
        /// 根据数据库中的表获取类结构
        /// </summary>
        /// <param name="baseClass">基类</param>
        /// <param name="containFields">是否包含字段</param>
        /// <param name="tableNames">表名</param>
        /// <returns>类结构数组</returns>
        ClassSchema[] GetDbClassSchemas(string baseClass, bool containFields = true, params string[] tableNames);
        /// <summary>
        /// 比较模型字段与数据库字段
        /// </summary>
        /// <param name="modelTableField">模型字段</param>
        /// <param name="dbTableField">数据库字段</param>
        /// <returns>bool</returns>
        bool CheckTableField(ITableField modelTableField, ITableField dbTableField);

        #endregion

        #region Execute

        /// <summary>
        /// 通过DbConnection对象封装数据库访问
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandTextList">要处理的SQL语句数组</param>
        /// <param name="queryType">执行语句类型</param>
        /// <param name="frequency">每个事务提交的语句个数-默认50</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <returns>成功返回ture</returns>
        int Execute(
            System.Action<DbExceptionMessage> exceptionAction,
            string[] commandTextList,
            SqlQueryType queryType,
            int frequency = 50,
            CommandType commandType = CommandType.Text);
        /// <summary>
        /// 通过DbConnection对象封装数据库访问
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandText">一条SQL语句、存储过程名或表名称</param>
        /// <param name="queryType">执行语句类型</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <param name="paras">参数</param>
        /// <returns>成功返回ture</returns>
        int Execute(
            System.Action<DbExceptionMessage> exceptionAction,
            string commandText,
            SqlQueryType queryType,
            CommandType commandType = CommandType.Text,
            params DbParameter[] paras);
        /// <summary>
        /// 在事务中执行一次性insert或者Update多条语句
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandList">SqlCommand语句列表</param>
        /// <returns>影响行数</returns>
        int ExecuteByTransaction(System.Action<DbExceptionMessage> exceptionAction, params SqlCommand[] commandList);
        /// <summary>
        /// 在事务中执行一次性insert或者Update多条语句
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandList">SqlCommand语句列表</param>
        /// <returns>I影响行数</returns>
        int ExecuteByTransaction(System.Action<DbExceptionMessage> exceptionAction, params string[] commandList);
        /// <summary>
        /// 在事务中执行一条语句，一般用于Insert或者Update语句，否则无实际意义。
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandText">一条语句</param>
        /// <param name="paras">参数列表</param>
        /// <returns>影响行数</returns>
        int ExecuteByTransaction(
            System.Action<DbExceptionMessage> exceptionAction,
            string commandText,
            params DbParameter[] paras);
        /// <summary>
        /// 通过DbConnection对象封装数据库访问，获取第一行数据。
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandTex">要处理的SQL语句或存储过程名或表格名</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <param name="parast">参数</param>
        /// <returns>成功返回DataRow数据行</returns>
        DataRow GetDataRow(
            System.Action<DbExceptionMessage> exceptionAction,
            string commandTex,
            CommandType commandType = CommandType.Text,
            params DbParameter[] parast);
        /// <summary>
        /// 通过DbConnection对象封装数据库访问，获取DataTable数据。
        /// </summary>
        /// <param name="exceptionAction">出错后的处理方法（如果设置为null则为系统默认处理）</param>
        /// <param name="commandText">要处理的SQL语句或存储过程名或表格名</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <param name="paras">参数</param>
        /// <returns>成功返回查询到的数据行集</returns>
        DataTable GetDataTable(
            System.Action<DbExceptionMessage> exceptionAction,
            string commandText,
            CommandType commandType = CommandType.Text,
            params DbParameter[] paras);

        /// <summary>
        /// 获取第一行第一列的值
        /// 常用于count、max、avg语句的执行
        /// </summary>
        /// <param name="exceptionAction">数据库异常时，调用的方法行为，如果为空，默认执行OperationType.UseDefault的操作方式</param>
        /// <param name="commandText">一条SQL语句</param>
        /// <param name="commandType">SQL语句或存储过程</param>
        /// <param name="paras">参数</param>
        /// <returns>查询结果</returns>
        object GetScalar(
            System.Action<DbExceptionMessage> exceptionAction,
            string commandText,
            CommandType commandType = CommandType.Text,
            params DbParameter[] paras);


        #endregion

        #region 定时执行

        /// <summary>
        /// 按计划定时执行语句
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <param name="schedule">执行计划</param>
        /// <param name="drop">是否先删除已存在的定时器</param>
        /// <param name="enable">是否启用</param>
        /// <param name="selfDestruct">执行完成后是否自动删除</param>
        /// <param name="commandTextList">要执行的SQL语句</param>
        /// <returns>影响行数</returns>
        int ExecuteAt(string key, ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList);
        /// <summary>
        /// 按计划定时执行语句
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <param name="schedule">执行计划</param>
        /// <param name="enable">是否启用</param>
        /// <param name="selfDestruct">执行完成后是否自动删除</param>
        /// <param name="commandTextList">要执行的SQL语句</param>
        /// <returns>影响行数</returns>
        int ExecuteAt(string key, ITimerSchedule schedule, bool enable, bool selfDestruct, params string[] commandTextList);
        /// <summary>
        /// 按计划定时执行语句
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <param name="schedule">执行计划</param>
        /// <param name="selfDestruct">执行完成后是否自动删除</param>
        /// <param name="commandTextList">要执行的SQL语句</param>
        /// <returns>影响行数</returns>
        int ExecuteAt(string key, ITimerSchedule schedule, bool selfDestruct, params string[] commandTextList);
        /// <summary>
        /// 按计划定时执行语句
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <param name="schedule">执行计划</param>
        /// <param name="commandTextList">要执行的SQL语句</param>
        /// <returns>影响行数</returns>
        int ExecuteAt(string key, ITimerSchedule schedule, params string[] commandTextList);
        /// <summary>
        /// 删除定时器
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <returns>影响行数</returns>
        int DropTimer(string key);
        /// <summary>
        /// 设置定时器是否启用
        /// </summary>
        /// <param name="key">定时器标识</param>
        /// <param name="enable">是否启用</param>
        /// <returns>影响行数</returns>
        int SetTimerEnable(string key, bool enable);

        #endregion

        #region 数据库信息

        /// <summary>
        /// 转化为SqlDbType类型
        /// </summary>
        /// <param name="type">原类型</param>
        /// <returns>SqlDbType</returns>
        SqlDbType ConvertToSqlDbType(object type);
        /// <summary>
        /// 获取数据库版本号
        /// </summary>
        /// <returns>版本号</returns>
        string GetVersionNO();
        /// <summary>
        /// 检查数据库版本号
        /// </summary>
        /// <returns>bool</returns>
        bool CheckVersionNO();
        /// <summary>
        /// 获取驱动版本
        /// </summary>
        /// <returns>驱动版本</returns>
        string GetDriverVersion();
        /// <summary>
        /// 获取数据库表信息
        /// </summary>
        /// <param name="tableNameList">表名</param>
        /// <returns>表信息</returns>
        DataTable GetTables(params string[] tableNameList);
        /// <summary>
        /// 获取数据库表的列信息
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>列信息</returns>
        DataTable GetTableColumns(string tableName);
        /// <summary>
        /// 获取按目标数据库格式化后的名称
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>格式化后的名称</returns>
        string GetFormatName(string name);

        #endregion
    }
}

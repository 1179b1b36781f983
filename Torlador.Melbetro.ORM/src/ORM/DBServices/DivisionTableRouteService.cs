/*
 * Resolves table routing for an operation by reading named properties from the operation data.
 * Each constructor records which property names to use, and any name a constructor does not
 * receive stays null. GetTableName and GetTableNameSuffix look up the named property through
 * GetPropertyValue and convert the result with ToString, so a null property value makes the call
 * throw.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using System;

namespace Torlador.Melbetro.ORM.DBServices;

/// <summary>
/// 分表策略服务 <br />
/// 当数据库大而表少时，减缓压力采用该配置（不计算表名） <br />
/// 仅用于单服务示例
/// </summary>
public class DivisionTableRouteService : BaseService, IDivisionTableRouteService
{
    /// <summary>
    /// Reports a singleton life scope, so one configured set of route property names is expected
    /// per instance.
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    public string DbSessionRoutePropertyName { get; private set; }

    public string TableNameRoutePropertyName { get; private set; }

    public string TableNameSuffixRoutePropertyName { get; private set; }

    /// <summary>
    /// 分表策略服务
    /// </summary>
    /// <param name="tableNameSuffixRoutePropertyName">分表后缀字段（依赖数据库连接字符串）</param>
    public DivisionTableRouteService(string tableNameSuffixRoutePropertyName)
        : base(false)
    {
        // Only the suffix name is set here, so TableNameRoutePropertyName and
        // DbSessionRoutePropertyName stay null.
        TableNameSuffixRoutePropertyName = tableNameSuffixRoutePropertyName;
    }

    /// <summary>
    /// 分表策略服务
    /// </summary>
    /// <param name="tableNameRoutePropertyName">分表字段（数据表名）</param>
    /// <param name="tableNameSuffixRoutePropertyName">分表后缀字段（依赖数据库连接字符串）</param>
    public DivisionTableRouteService(string tableNameRoutePropertyName, string tableNameSuffixRoutePropertyName)
        : base(false)
    {
        // Leaves DbSessionRoutePropertyName null.
        TableNameRoutePropertyName = tableNameRoutePropertyName;
        TableNameSuffixRoutePropertyName = tableNameSuffixRoutePropertyName;
    }

    /// <summary>
    /// 分表策略服务
    /// </summary>
    /// <param name="dbSessionRoutePropertyName">连接字符串字段，也就是连接指定数据库</param>
    /// <param name="tableNameRoutePropertyName">分表字段（数据表名）</param>
    /// <param name="tableNameSuffixRoutePropertyName">分表后缀字段（依赖数据库连接字符串）</param>
    public DivisionTableRouteService(string dbSessionRoutePropertyName, string tableNameRoutePropertyName, string tableNameSuffixRoutePropertyName)
        : base(false)
    {
        DbSessionRoutePropertyName = dbSessionRoutePropertyName;
        TableNameRoutePropertyName = tableNameRoutePropertyName;
        TableNameSuffixRoutePropertyName = tableNameSuffixRoutePropertyName;
    }

    public IDBSession GetDBSession(IOperation data)
    {
        return null;
    }

    public string GetTableName(IOperation data)
    {
        // Returns the routed property's value as text; e.g. with TableNameRoutePropertyName
        // "Region" and a Region value of "Order_East", the table name is "Order_East".
        return data.GetPropertyValue(TableNameRoutePropertyName).ToString();
    }

    public string GetTableNameSuffix(IOperation data)
    {
        // Same lookup as GetTableName, but uses the suffix property name.
        return data.GetPropertyValue(TableNameSuffixRoutePropertyName).ToString();
    }

    public override IMonitorInfo GetMonitorInfo()
    {
        throw new NotImplementedException();
    }
}

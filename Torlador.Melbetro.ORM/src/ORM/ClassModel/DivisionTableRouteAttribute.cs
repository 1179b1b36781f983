/*
 * Class-level attribute that tells the ORM how to route a business object to a database session, a
 * table name and a table-name suffix. Each of the three public convenience constructors builds a
 * DivisionTableRouteService from one, two or three property names and passes a matching
 * DivisionPattern flag set to the full constructor. The three Get methods forward the business
 * object to that service unchanged, so the routing itself lives in the service while this
 * attribute only records which parts are routed and a text description.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBServices;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 分库分表路由服务获取特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DivisionTableRouteAttribute : Attribute, IDivisionTableRoute
    {
        /// <summary>
        /// 负责分库分表的路由服务
        /// </summary>
        public IDivisionTableRouteService TableRouteService
        {
            // Set only by the constructors; every Get method on this attribute delegates to it.
            get;
            private set;
        }


        /// <summary>
        /// 路由模式的文字说明
        /// </summary>
        public string Text
        {
            // Free-form description stored as passed; it plays no part in routing.
            get;
            private set;
        }


        /// <summary>
        /// 分库分表路由的模式
        /// </summary>
        public DivisionPattern Pattern
        {
            // The convenience constructors choose the flags by how many property names they
            // receive: one gives TableNameSuffix, two give TableName and TableNameSuffix, three
            // give DbSession, TableName and TableNameSuffix.
            get;
            private set;
        }


        /// <summary>
        /// 表路由策略之一，只路由表名后缀，这是应用最广泛的路由模式
        /// </summary>
        /// <param name="tableNameSuffixRoutePropertyName">用于路由的属性名，此属性返回当前需要查询或者写入的数据表名称的后缀</param>
        /// <param name="text">对象访问后缀路由属性的文字说明</param>
        public DivisionTableRouteAttribute(string tableNameSuffixRoutePropertyName, string text) : this(text, DivisionPattern.TableNameSuffix, new DivisionTableRouteService(tableNameSuffixRoutePropertyName))
        {
        }


        /// <summary>
        /// 表路由策略之二，只路由数据表 + 后缀，通常是用于表名是数据库的关键字时解决
        /// </summary>
        /// <param name="tableNameRoutePropertyName">用于路由的属性名，此属性返回当前需要查询或者写入的数据表的名称</param>
        /// <param name="tableNameSuffixRoutePropertyName">用于路由的后缀的属性名，此属性返回当前需要查询或者写入的数据表的后缀名称</param>
        /// <param name="text">对象访问后缀路由属性的文字说明</param>
        public DivisionTableRouteAttribute(string tableNameRoutePropertyName, string tableNameSuffixRoutePropertyName, string text) : this(text, DivisionPattern.TableName | DivisionPattern.TableNameSuffix, new DivisionTableRouteService(tableNameRoutePropertyName, tableNameSuffixRoutePropertyName))
        {
        }


        /// <summary>
        /// 表路由策略之三，数据表物理后缀路由必须结合数据库路由，才能发挥作用
        /// </summary>
        /// <param name="dbSessionRoutePropertyName">用于路由的属性名，此属性返回当前需要查询或者写入的数据库</param>
        /// <param name="tableNameRoutePropertyName">用于路由的属性名，此属性返回当前需要查询或者写入的数据表的名称</param>
        /// <param name="tableNameSuffixRoutePropertyName">用于路由的后缀的属性名，此属性返回当前需要查询或者写入的数据表的后缀名称</param>
        /// <param name="text">对象访问后缀路由属性的文字说明</param>
        public DivisionTableRouteAttribute(string dbSessionRoutePropertyName, string tableNameRoutePropertyName, string tableNameSuffixRoutePropertyName, string text) : this(text, DivisionPattern.DbSession | DivisionPattern.TableName | DivisionPattern.TableNameSuffix, new DivisionTableRouteService(dbSessionRoutePropertyName, tableNameRoutePropertyName, tableNameSuffixRoutePropertyName))
        {
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="text">对象访问后缀路由属性的文字说明</param>
        /// <param name="pattern">对象访问分库分表路由的模式</param>
        /// <param name="tableRouteService">对象访问分库分表路由的服务</param>
        public DivisionTableRouteAttribute(string text, DivisionPattern pattern, IDivisionTableRouteService tableRouteService)
        {
            // The full constructor stores its arguments without checks; if the service is null,
            // each Get method throws NullReferenceException when it is called.
            Text = text;

            Pattern = pattern;

            TableRouteService = tableRouteService;

        }


        /// <summary>
        /// 获得数据访问路由
        /// </summary>
        /// <param name="data">业务对象</param>
        /// <returns></returns>
        public IDBSession? GetDBSession(IOperation data)
        {
            // The return type is nullable, so the service may return no session, and callers need
            // to handle null.
            return TableRouteService.GetDBSession(data);
        }


        /// <summary>
        /// 获得对应表格名称
        /// </summary>
        /// <param name="data">业务对象</param>
        /// <returns></returns>
        public string GetTableName(IOperation data)
        {
            // The result comes from the service, which reads the table-name route property on the
            // business object.
            return TableRouteService.GetTableName(data);
        }


        /// <summary>
        /// 获得表名后缀
        /// </summary>
        /// <param name="data">业务对象</param>
        /// <returns></returns>
        public string GetTableNameSuffix(IOperation data)
        {
            // The result comes from the service, which reads the suffix route property on the
            // business object.
            return TableRouteService.GetTableNameSuffix(data);
        }
    }
}

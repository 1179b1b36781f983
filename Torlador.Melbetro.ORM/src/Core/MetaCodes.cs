/*
 * Defines the numbered result and message codes for the ORM core. Each member pairs a fixed
 * integer with a zh_CN Text template whose {0}, {1} … slots are filled with the caller's details.
 * The number of slots ranges from none for None = 0 (success) up to six for S1105. The templates
 * show the numbers grouped by subject: 1001–1601 cover database connection, schema sync, saving
 * and misuse; 2000–2211 cover model reflection and expression parsing; 3001–3999 cover property
 * validation and assignment; 4001–4003 cover the cache; 5002–6004 cover deserialization; 9004–9011
 * are debug traces; and 9999 is an unregistered service. Every value is assigned explicitly, so
 * member order does not change any code, but a new member needs an unused number.
 */
using System;
using System.Data;
using Torlador.Melbetro.Attributes;
namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Tags the enum as a whole with ClassType.ReturnCode, while each member carries its own Text
    /// attribute. In most templates a bar splits a short heading from the detail. For example,
    /// S1009 has the heading 数据库创建表失败 and the detail 表{0}:{1}, where {0} is the table and {1} the
    /// statement. Several templates have no bar, such as CALL_METHOD_FIRST, S4001 and
    /// BuildSqlError. Because the enum is internal, only code in this assembly can use it.
    /// </summary>
    [MyClass("代码", MyClassAttribute.ClassType.ReturnCode)]
    internal enum MetaCodes
    {
        #region  None
        /// <summary>
        /// 处理成功
        /// </summary>
        [Text("处理成功", LangCode.zh_CN)]
        None = 0,
        #endregion
        #region Sql异常
        /// <summary>
        /// 数据库连接失败：{0}
        /// </summary>
        [Text("数据库连接失败|{0}", LangCode.zh_CN)]
        S1001 = 1001,
        /// <summary>
        /// 数据库连接已关闭：{0}
        /// </summary>
        [Text("数据库连接已关闭|{0}", LangCode.zh_CN)]
        S1002 = 1002,
        /// <summary>
        /// 数据库事务单条语句执行失败：{0}
        /// SQL：{1}
        /// </summary>
        [Text("数据库事务单条语句执行失败|{0}\r\nSQL:{1}", LangCode.zh_CN)]
        S1003 = 1003,
        /// <summary>
        /// 数据库事务提交失败：{0}
        /// </summary>
        [Text("数据库事务提交失败|{0}", LangCode.zh_CN)]
        S1004 = 1004,
        /// <summary>
        /// 数据库操作回滚失败：{0}
        /// </summary>
        [Text("数据库事务回滚失败|{0}", LangCode.zh_CN)]
        S1005 = 1005,
        /// <summary>
        /// 数据库查询(DataSet)数据失败：{0}
        /// </summary>
        [Text("数据库查询(DataSet)数据失败|{0}", LangCode.zh_CN)]
        S1006 = 1006,
        /// <summary>
        /// 数据库查询(Scalar)数据失败：{0}
        /// </summary>
        [Text("数据库查询(Scalar)数据失败|{0}", LangCode.zh_CN)]
        S1007 = 1007,
        /// <summary>
        /// 数据库创建视图失败：{0}
        /// </summary>
        [Text("数据库创建视图失败|{0}", LangCode.zh_CN)]
        S1008 = 1008,
        /// <summary>
        /// 数据库创建表失败：{0}
        /// 语句:{1}
        /// </summary>
        [Text("数据库创建表失败|表{0}:{1}", LangCode.zh_CN)]
        S1009 = 1009,
        /// <summary>
        /// SQL语句(多条语句)执行失败：{0}
        /// SQL：{1}
        /// </summary>
        [Text("SQL语句(多条语句)执行失败|{0}\r\nSQL:{1}", LangCode.zh_CN)]
        S1010 = 1010,
        /// <summary>
        /// SQL语句(单条语句)执行失败：{0}
        /// SQL：{1}
        /// </summary>
        [Text("SQL语句(单条语句)执行失败|{0}\r\nSQL:{1}", LangCode.zh_CN)]
        S1011 = 1011,
        /// <summary>
        /// 数据库查询(ExecuteReader)失败：{0}
        /// </summary>
        [Text("数据库查询(ExecuteReader)失败|数据{0}", LangCode.zh_CN)]
        S1012 = 1012,
        /// <summary>
        /// 初始化数据库表:{0}
        /// </summary>
        [Text("初始化数据库|初始化数据库表:{0}", LangCode.zh_CN)]
        InitialTable = 1013,
        /// <summary>
        /// 初始化数据库表:{0}失败:{1}
        /// </summary>
        [Text("初始化数据库失败|初始化数据库表:{0}失败:{1}", LangCode.zh_CN)]
        InitialTableFail = 1014,
        /// <summary>
        /// [1015]:表{0}已存在，且设置为不更新
        /// </summary>
        [Text("初始化数据库|表{0}已存在，且设置为不更新", LangCode.zh_CN)]
        InitialTable_TableExists = 1015,
        /// <summary>
        /// [1016]:初始化数据库,组件{0}
        /// </summary>
        [Text("初始化数据库|组件{0}", LangCode.zh_CN)]
        InitialTablesStart = 1016,
        /// <summary>
        /// [1017]:初始化数据库，组件{0}数据库初始化完成
        /// </summary>
        [Text("初始化数据库|组件{0}数据库初始化完成", LangCode.zh_CN)]
        InitialTablesCompleted = 1017,
        /// <summary>
        /// [1018]:释放数据库连接异常:{0}
        /// </summary>
        [Text("释放数据库连接异常|{0}", LangCode.zh_CN)]
        DisposeConnectionException = 1018,
        /// <summary>
        /// 系统初始化错误:数据库表与模型同步异常，表【{0}】中不存在字段【{1}】。
        /// </summary>
        [Text("系统初始化错误|数据库表与模型同步异常，表【{0}】中不存在字段【{1}】。", LangCode.zh_CN)]
        S1100 = 1100,
        /// <summary>
        /// 数据库表解析失败([1101]表:{0}，字段:{1},原因:{2})
        /// </summary>
        [Text("解析数据库失败|表{0}，字段{1}：{2}", LangCode.zh_CN)]
        S1101 = 1101,
        /// <summary>
        /// 同步数据表失败，无法继续处理。
        /// </summary>
        [Text("同步数据表失败|目标表（{0}），失败原因：{1}", LangCode.zh_CN)]
        S1102 = 1102,
        /// <summary>
        /// 同步数据表：表({0})字段({1})长度({2})与数据模型属性特性定义的长度({3})不一致。
        /// </summary>
        [Text("同步数据表|表({0})字段({1})长度({2})与数据模型属性特性定义的长度({3})不一致", LangCode.zh_CN)]
        S1103 = 1103,
        /// <summary>
        /// 同步数据表：表({0})字段({1})长度({2})与数据模型属性特性定义的长度({3})不一致。
        /// </summary>
        [Text("同步数据表|表({0})字段({1})长度({2})与数据模型属性特性定义的长度({3})不一致", LangCode.zh_CN)]
        S1104 = 1104,
        /// <summary>
        /// 同步数据表：表({0})字段({1})长度({2},{3})与数据模型属性特性定义的长度({4},{5})不一致。
        /// </summary>
        [Text("同步数据表|表({0})字段({1})长度({2},{3})与数据模型属性特性定义的长度({4},{5})不一致", LangCode.zh_CN)]
        S1105 = 1105,
        /// <summary>
        /// 同步数据表：表({0})字段({1})长度({2},{3})与数据模型属性特性定义的长度({4},{5})不一致。
        /// </summary>
        [Text("同步数据表|表({0})字段({1})长度({2},{3})与数据模型属性特性定义的长度({4},{5})不一致", LangCode.zh_CN)]
        S1106 = 1106,
        /// <summary>
        /// 保存对象失败|类型（{0}）：没有要修改的字段。
        /// </summary>
        [Text("保存对象失败|类型（{0}）：没有要修改的字段。", LangCode.zh_CN)]
        S1200 = 1200,
        /// <summary>
        /// 保存对象失败|类型（{0}）：{1}
        /// </summary>
        [Text("保存对象失败|类型（{0}）：{1}", LangCode.zh_CN)]
        S1201 = 1201,
        /// <summary>
        /// 保存对象失败|类型（{0}）：{1}
        /// </summary>
        [Text("保存对象失败|类型（{0}）：{1}", LangCode.zh_CN)]
        S1202 = 1202,
        /// <summary>
        /// 保存对象失败|类型（{0}），启用分表存储，但未获取到表明后缀。（{1}）
        /// </summary>
        [Text("保存对象失败|类型（{0}），启用分表存储，但未获取到表明后缀。（{1}）", LangCode.zh_CN)]
        S1203 = 1203,
        /// <summary>
        /// 保存对象失败|类型（{0}）：{1}
        /// </summary>
        [Text("保存对象失败|类型（{0}）：{1}", LangCode.zh_CN)]
        S1204 = 1204,
        /// <summary>
        /// 保存对象失败|类型（{0}）：{1}
        /// </summary>
        [Text("保存对象失败|类型（{0}）：{1}", LangCode.zh_CN)]
        S1205 = 1205,
        /// <summary>
        /// 保存对象异常|对象状态错误:{0}。类型：{1}
        /// </summary>
        [Text("保存对象异常|对象状态错误:{0}。类型：{1}", LangCode.zh_CN)]
        SaveObjectStatusError = 1206,
        /// <summary>
        /// 保存对象异常|{0}。类型：{1}
        /// </summary>
        [Text("保存对象异常|{0}。类型：{1}", LangCode.zh_CN)]
        UpdateObjectError = 1207,
        /// <summary>
        /// 保存对象异常|目标对象为null，不可保存。类型：{0}
        /// </summary>
        [Text("保存对象异常|目标对象为null，不可保存。{0}", LangCode.zh_CN)]
        TargetObjectIsNull = 1208,
        /// <summary>
        /// 保存对象异常|获取{0}字段{1}值异常：{2}。
        /// </summary>
        [Text("保存对象异常|获取{0}字段{1}值异常：{2}。", LangCode.zh_CN)]
        UpdateObjectColumnError = 1209,
        /// <summary>
        /// 保存对象异常|获取{0}字段{1}不存在。
        /// </summary>
        [Text("保存对象异常|获取{0}字段{1}不存在。", LangCode.zh_CN)]
        UpdateObjectFieldNotExists = 1210,
        /// <summary>
        /// 类型（{0}）失败，原因：{1}
        /// </summary>
        [Text("删除对象|类型（{0}）失败：{1}", LangCode.zh_CN)]
        S1210 = 1210,
        /// <summary>
        /// 分表存储,【{0}】获取表后缀为空，无法保存。
        /// </summary>
        [Text("分表存储|【{0}】获取表后缀为空，无法保存。", LangCode.zh_CN)]
        S1220 = 1220,
        #endregion

        #region 错误使用
        /// <summary>
        /// 请先调用{0}方法。
        /// </summary>
        [Text("请先调用{0}方法。", LangCode.zh_CN)]
        CALL_METHOD_FIRST = 1301,
        /// <summary>
        /// 参数{0}不允许为空或null值。
        /// </summary>
        [Text("参数{0}不允许为空或null值。", LangCode.zh_CN)]
        ARGUMENT_IS_NULL_FORMAT = 1302,
        /// <summary>
        /// 在类{0}中的属性{1}找不到TableFieldAtrtibute属性。
        /// </summary>
        [Text("在类{0}中的属性{1}找不到TableFieldAtrtibute属性。", LangCode.zh_CN)]
        PROPERTY_HAS_NO_TABLE_FIELD_ATTRIBUTE = 1303,
        #endregion

        #region SQL语句错误
        /// <summary>
        /// [属性未设置字段信息]类型{0}，属性{1}
        /// </summary>
        [Text("属性未设置字段信息|类型{0}，属性{1}", LangCode.zh_CN)]
        S1400 = 1400,
        /// <summary>
        /// [数据库表字段不存在]表{0}，字段{1}。
        /// </summary>
        [Text("数据库表字段不存在|表{0}，字段{1}", LangCode.zh_CN)]
        S1401 = 1401,
        /// <summary>
        /// [添加视图冗余字段失败]表{0}，字段{1}:{2},FormatString:{3}。
        /// </summary>
        [Text("添加视图冗余字段失败|表{0}，字段{1}:{2},FormatString:{3}", LangCode.zh_CN)]
        S1402 = 1402,
        /// <summary>
        /// 当前服务({0})DbSession为空，请在服务所在组件注册时，通过Config.GetConfig设置。
        /// </summary>
        [Text("当前服务({0})DbSession为空，请在服务所在组件注册时，通过Config.GetConfig设置。", LangCode.zh_CN)]
        S1502 = 1502,
        /// <summary>
        /// [未获取到sqlBuilder对象]
        /// </summary>
        [Text("未获取到sqlBuilder对象", LangCode.zh_CN)]
        GetSqlBuilderReturnNull = 1503,
        /// <summary>
        /// 执行方法BuildSql发生异常:{0}
        /// </summary>
        [Text("执行方法BuildSql发生异常:{0}", LangCode.zh_CN)]
        BuildSqlError = 1504,
        /// <summary>
        /// AOP设置错误，类型（{0}）与其绑定的AOPService对象类型{1}不一致。
        /// </summary>
        [Text("AOP设置错误|类型（{0}）与其绑定的AOPService对象类型{1}不一致。", LangCode.zh_CN)]
        S1601 = 1601,
        #endregion

        #region 告知型异常
        /// <summary>
        /// 反射对象模型（{0}）失败:缺少无参构造函数。
        /// </summary>
        [Text("反射对象模型错误|反射对象模型（{0}）失败:缺少无参构造函数。", LangCode.zh_CN)]
        S2000 = 2000,
        /// <summary>
        /// 反射对象模型（{0}）失败:{1}。
        /// </summary>
        [Text("反射对象模型错误|反射对象模型（{0}）失败:{1}", LangCode.zh_CN)]
        S2001 = 2001,
        /// <summary>
        /// 获取程序集（{0}）类型失败：失败原因：{1}。
        /// </summary>
        [Text("反射对象模型错误|获取程序集（{0}）类型失败:{1}", LangCode.zh_CN)]
        S2002 = 2002,
        /// <summary>
        /// 解析WhereCondition对象属性（{0}）失败，原因：对象类型（{1}）MyType不存在。
        /// </summary>
        [Text("反射对象模型错误|解析WhereCondition对象属性（{0}）失败，原因：对象类型（{1}）MyType不存在。", LangCode.zh_CN)]
        S2003 = 2003,
        /// <summary>
        /// 当前环境中未找到类型（{0}）。
        /// </summary>
        [Text("反射对象模型错误|当前环境中未找到类型（{0}）。", LangCode.zh_CN)]
        S2004 = 2004,
        /// <summary>
        /// 类型（{0}）没有TableAttribute属性。
        /// </summary>
        [Text("反射对象模型错误|类型（{0}）没有TableAttribute属性。", LangCode.zh_CN)]
        S2005 = 2005,
        /// <summary>
        /// 类型（{0}）的TableSchema.Columns的长度为0，Insert操作被放弃。
        /// </summary>
        [Text("反射对象模型错误|类型（{0}）的TableSchema.Columns的长度为0，Insert操作被放弃。", LangCode.zh_CN)]
        S2006 = 2006,
        /// <summary>
        /// 类型（{0}）的TableSchema重复添加列{1}
        /// </summary>
        [Text("反射对象模型错误|类型（{0}）的TableSchema重复添加列{1}", LangCode.zh_CN)]
        S2007 = 2007,
        /// <summary>
        /// 类型（{0}）的TableSchema重复添加属性{1}
        /// </summary>
        [Text("反射对象模型错误| 类型（{0}）的TableSchema重复添加属性{1}", LangCode.zh_CN)]
        S2008 = 2008,
        /// <summary>
        /// 解析类型({0})发生异常:{1}
        /// </summary>
        [Text("反射对象模型错误| 解析类型({0})发生异常:{1}", LangCode.zh_CN)]
        S2009 = 2009,
        /// <summary>
        /// 解析类型({0})功能发生异常:{1}
        /// </summary>
        [Text("反射对象模型| 解析类型({0})功能发生异常:{1}", LangCode.zh_CN)]
        S2010 = 2010,
        /// <summary>
        /// 类型【{0}】属性【{1}】未设置TableFieldAttribute特性。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】未设置TableFieldAttribute特性。", LangCode.zh_CN)]
        S2110 = 2110,
        /// <summary>
        /// 类型【{0}】属性【{1}】未设置TableFieldAttribute特性。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】未设置TableFieldAttribute特性。", LangCode.zh_CN)]
        S2111 = 2111,
        /// <summary>
        /// 类型【{0}】属性【{1}】未设置TableFieldAttribute特性。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】未设置TableFieldAttribute特性。", LangCode.zh_CN)]
        S2112 = 2112,
        /// <summary>
        /// 类型【{0}】属性【{1}】未设置TableFieldAttribute特性。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】未设置TableFieldAttribute特性。", LangCode.zh_CN)]
        S2113 = 2113,
        /// <summary>
        /// 未获取到类型【{0}】属性【{1}】。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】不存在。", LangCode.zh_CN)]
        S2114 = 2114,
        /// <summary>
        /// 未获取到类型【{0}】TableSchema。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】TableSchema不存在。", LangCode.zh_CN)]
        S2115 = 2115,
        /// <summary>
        /// 未获取到类型【{0}】属性【{1}】（{2}属性验证）。
        /// </summary>
        [Text("反射对象模型错误|类型【{0}】属性【{1}】不存在。（{2}属性验证）", LangCode.zh_CN)]
        S2116 = 2116,
        /// <summary>
        /// 冗余字段FormatString解析失败,类型【{0}】属性【{1}】，FormatString（{2}）,请检查该类的Table属性是否配置完整
        /// </summary>
        [Text("反射对象模型错误|冗余字段FormatString解析失败,类型【{0}】属性【{1}】，FormatString（{2}）,请检查该类的Table属性是否配置完整", LangCode.zh_CN)]
        S2117 = 2117,
        /// <summary>
        /// 类型（{0}）的属性（{1}）HashCode（{2}）重复
        /// </summary>
        [Text("反射对象模型错误| 类型（{0}）的属性（{1}）HashCode（{2}）重复", LangCode.zh_CN)]
        S2018 = 2018,
        /// <summary>
        /// 类型（{0}）的属性（{1}）ShortCode（{2}）重复
        /// </summary>
        [Text("反射对象模型错误| 类型（{0}）的属性（{1}）ShortCode（{2}）重复", LangCode.zh_CN)]
        S2019 = 2019,
        /// <summary>
        /// 类型（{0}）的属性（{1}）IndexCode（{2}）重复(即：ColumnIndex重复）
        /// </summary>
        [Text("反射对象模型错误| 类型（{0}）的属性（{1}）IndexCode（{2}）重复(即：ColumnIndex重复）", LangCode.zh_CN)]
        S2020 = 2020,
        /// <summary>
        /// 类型（{0}）的属性（{1}）DynamicCode（{2}）重复
        /// </summary>
        [Text("反射对象模型错误| 类型（{0}）的属性（{1}）DynamicCode（{2}）重复", LangCode.zh_CN)]
        S2021 = 2021,
        /// <summary>
        /// 不支持的运算表达式 类型（{0}）。
        /// </summary>
        [Text("Lamda表达式解析失败|不支持的运算表达式 类型（{0}）。", LangCode.zh_CN)]
        S2209 = 2209,
        /// <summary>
        /// 计算表达式（{0}）发生异常：{1}。
        /// </summary>
        [Text("Lamda表达式解析失败|计算表达式（{0}）发生异常：{1}。", LangCode.zh_CN)]
        S2210 = 2210,
        /// <summary>
        /// 数据库表【{0}】的字段【{1}】不存在。
        /// </summary>
        [Text("Lamda表达式解析失败|数据库表【{0}】的字段【{1}】不存在。", LangCode.zh_CN)]
        S2211 = 2211,
        /// <summary>
        /// 属性{0}正则验证失败。
        /// 对象类型{1}
        /// </summary>
        [Text("属性值验证失败| 属性{0}正则验证失败。\r\n对象类型{1}", LangCode.zh_CN)]
        S3001 = 3001,
        /// <summary>
        /// 属性{0}内容无效，长度应在{1}-{2}字符之间。
        /// 对象类型{3}
        /// </summary>
        [Text("属性值验证失败|属性{0}内容无效，长度应在{1}-{2}字符之间。\r\n对象类型{3}", LangCode.zh_CN)]
        S3002 = 3002,
        /// <summary>
        /// {3003}属性{0}内容无效，应在{1}-{2}之间。
        /// 对象类型{3}
        /// </summary>
        [Text("属性值验证失败|属性{0}内容无效，应在{1}-{2}之间。\r\n对象类型{3}", LangCode.zh_CN)]
        S3003 = 3003,
        /// <summary>
        /// {3005}属性{0}不允许为空。
        /// 对象类型{1}
        /// </summary>
        [Text("属性值验证失败| 属性{0}不允许为空。\r\n对象类型{1}", LangCode.zh_CN)]
        S3005 = 3005,
        /// <summary>
        /// 属性{0}({1})规则验证失败{2}。
        /// 对象类型{3}
        /// </summary>
        [Text("属性值验证失败|属性{0}({1})规则验证失败{2}。\r\n对象类型{3}", LangCode.zh_CN)]
        S3006 = 3006,
        /// <summary>
        /// 属性【{0}】验证失败：{1}。
        /// 对象类型【{2}】
        /// </summary>
        [Text("属性值验证失败|【{0}】{1}。\r\n对象类型【{2}】", LangCode.zh_CN)]
        S3007 = 3007,
        /// <summary>
        /// 对象{0}属性{1}内容长度大于{2}个字节，将被截断存储。值：{3}
        /// </summary>
        [Text("属性赋值错误|对象{0}属性{1}内容长度大于{2}个字节，将被截断存储。值：{3}", LangCode.zh_CN)]
        S3101 = 3101,
        /// <summary>
        /// 类型({0})属性({1})不应赋null值。
        /// </summary>
        [Text("属性赋值错误|类型({0})属性({1})不应赋null值", LangCode.zh_CN)]
        S3106 = 3106,
        /// <summary>
        /// 对象{0}属性{1}取值发生参数错误：{2}
        /// </summary>
        [Text("Json属性赋值错误|对象{0}属性{1}取值发生参数错误：{2}", LangCode.zh_CN)]
        S3208 = 3208,
        /// <summary>
        /// 对象{0}属性{1}取值发生异常：{2}
        /// </summary>
        [Text("Json属性赋值错误|对象{0}属性{1}取值发生异常：{2}", LangCode.zh_CN)]
        S3209 = 3209,
        /// <summary>
        /// 类型({0})属性({1})赋值失败:{2}。
        /// </summary>
        [Text("属性赋值错误|类型({0})属性({1})赋值失败:{2}", LangCode.zh_CN)]
        S3999 = 3999,
        /// <summary>
        /// 缓存数据长度({0})大于10000，无法保存。
        /// </summary>
        [Text("缓存数据长度({0})大于10000，无法保存。", LangCode.zh_CN)]
        S4001 = 4001,
        /// <summary>
        /// 获取缓存数据失败|数据流不存在。(ObjectKey:{0})
        /// </summary>
        [Text("获取缓存数据失败|数据流不存在。(ObjectKey:{0})", LangCode.zh_CN)]
        S4002 = 4002,
        /// <summary>
        /// 获取缓存数据失败|未能解析到目标类型({0})到对象。(ObjectKey:{1})
        /// </summary>
        [Text("获取缓存数据失败|未能解析到目标类型({0})到对象。(ObjectKey:{1})", LangCode.zh_CN)]
        S4003 = 4003,
        /// <summary>
        /// 反序列化失败:原类型（{0}）和目标类型（{1}）不一致。
        /// </summary>
        [Text("反序列化失败|原类型（{0}）和目标类型（{1}）不一致。", LangCode.zh_CN)]
        S5002 = 5002,
        /// <summary>
        /// 数据类型{0},转化为{1}类型失败。
        /// 请确认类{1}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；{3}。
        /// </summary>
        [Text("反序列化失败|数据类型{0},转化为{1}类型失败。\r\n请确认类{1}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；{3}。", LangCode.zh_CN)]
        S6001 = 6001,
        /// <summary>
        /// 数据类型{0},转化为{1}类型失败。
        /// 请确认类{0}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；{3}
        /// </summary>
        [Text("反序列化失败|数据类型{0},转化为{1}类型失败。\r\n请确认类{0}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；{3}", LangCode.zh_CN)]
        S6002 = 6002,
        /// <summary>
        /// 数据类型{0},转化为{1}类型失败。
        /// 请确认类{1}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；
        /// {3}。
        /// </summary>
        [Text("反序列化失败|数据类型{0},转化为{1}类型失败。\r\n请确认类{1}已标注[Serializable]特性，实现接口ISerializable和构造函数{2}(SerializationInfo info, StreamingContext context)；\r\n{3}。", LangCode.zh_CN)]
        S6003 = 6003,
        /// <summary>
        /// 反序列化失败:原类型（{0}）和目标类型（{1}）不一致。
        /// </summary>
        [Text("反序列化失败|原类型（{0}）和目标类型（{1}）不一致。", LangCode.zh_CN)]
        S6004 = 6004,
        /// <summary>
        /// [9004]“Debug_GetWhereFromLinkq”方法执行，原始值为：{0}。
        /// </summary>
        [Text("Where解析调试|{0}", LangCode.zh_CN)]
        Debug_GetWhereFromLinkq = 9004,
        /// <summary>
        /// [9005]“Debug_DbMemoryCache”方法执行：{0}。
        /// </summary>
        [Text("数据库内存表缓存调试|{0}", LangCode.zh_CN)]
        Debug_DbMemoryCache = 9005,
        /// <summary>
        /// [9006]“Debug_DbMemoryCacheDeserialize”方法执行：{0}。
        /// </summary>
        [Text("数据库内存表缓存解码调试|{0}", LangCode.zh_CN)]
        Debug_DbMemoryCacheDeserialize = 9006,
        /// <summary>
        /// [9007]“Debug_DbMemoryCacheSerialize”方法执行：{0}。
        /// </summary>
        [Text("数据库内存表缓存序列化编码调试|{0}", LangCode.zh_CN)]
        Debug_DbMemoryCacheSerialize = 9007,
        /// <summary> 
        /// Debug_GetMyType=9008,
        /// </summary>
        [Text("获取MyType调试|{0}", LangCode.zh_CN)]
        Debug_GetMyType = 9008,
        /// <summary>
        /// Debug_DbSession_DateTimeValue=9009,
        /// </summary>
        [Text("时间类型转化为数字类型,表名:{0},字段:{1}，长度:{2},转化后值:{3}",LangCode.zh_CN)]
        Debug_DbSession_DateTimeValue = 9009,
        /// <summary>
        /// Debug_DbSession_Transaction=9010,
        /// </summary>
        [Text("DbSession事务调试:{0}", LangCode.zh_CN)]
        Debug_DbSession_Transaction = 9010,
        /// <summary>
        /// Debug_IntegerTypeAttribute=9011,
        /// </summary>
        [Text("整型属性IntegerTypeAttribute构造函数,字段名:{0},OLD字段:{1}名，长度:{2},标题:{3},表名:{4}", LangCode.zh_CN)]
        Debug_IntegerTypeAttribute = 9011,
        /// <summary>
        /// Service未注册：{0}
        /// </summary>
        [Text("Service未注册|{0}", LangCode.zh_CN)]
        S9999 = 9999,
        #endregion
    }
}

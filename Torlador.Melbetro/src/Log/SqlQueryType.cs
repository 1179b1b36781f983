namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// SQL查询东西
    /// 用于日志审计
    /// </summary>
    public enum SqlQueryType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 标量
        /// </summary>
        Scalar  ,
        /// <summary>
        /// 查询
        /// </summary>
        Select ,
        /// <summary>
        /// 插入
        /// </summary>
        Insert ,
        /// <summary>
        /// 更新
        /// </summary>
        Update ,
        /// <summary>
        /// 删除
        /// </summary>
        Delete ,
        /// <summary>
        /// 打开数据连接
        /// </summary>
        OpenConnection ,
        /// <summary>
        /// 关闭数据连接
        /// </summary>
        CloseConnection ,
        /// <summary>
        /// 创建表结构
        /// </summary>
        Create  ,
        /// <summary>
        /// 删除表
        /// </summary>
        Drop ,
        /// <summary>
        /// 事务
        /// </summary>
        Transaction ,
        /// <summary>
        /// 设置属性
        /// </summary>
        Set
    }
}

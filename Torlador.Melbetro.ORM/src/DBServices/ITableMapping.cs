namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 对象映射接口，用于从Json装化的对象
    /// 和数据库数据传输封装的DataTable对象字段名之间的映射关系。
    /// </summary>
    public interface ITableMapping
    {
        /// <summary>
        /// 字段映射关系
        /// </summary>
        FieldMapping[] Fields { get; }
        /// <summary>
        /// 表名
        /// </summary>
        string SourceTableName { get; set; }
        /// <summary>
        /// Data Datable目标字段名
        /// </summary>
        string TargetTableName { get; set; }
    }
}

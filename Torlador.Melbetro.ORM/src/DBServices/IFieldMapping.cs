using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 对象字段映射接口，用于从Json转化的对象
    /// 和数据库数据传输封装的DataTable对象字段名之间的映射关系。
    /// </summary>
    public interface IFieldMapping
    {
        /// <summary>
        /// 源对象字段名
        /// </summary>
        string SourceFieldName { get; set; }
        /// <summary>
        /// DataTable字段名
        /// </summary>
        string TargetFieldName { get; set; }
        
    }
}

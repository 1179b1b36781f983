using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 控制台应用==页面通用配置
    /// </summary>
    [Serializable]
    [Table("【控制台应用】页面通用配置", "admin_page_cfg", "id", "key", DeleteType.BooleanCheck)]
    internal class PageConfig : BizObjectBase
    {
        /// <summary>
        /// 页面ID
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail, "default")]
        [IntegerType("page_id", "页面ID", 22, 13, 0)]
        [Text("页面ID")]
        public long PageId { get; set; }

        /// <summary>
        /// Insert Handler
        /// </summary>
        [StringType("insert_handler", "Insert Handler", 34, 50)]
        [Text("Insert服务名")]
        public string InsertHandler { get; set; }

        /// <summary>
        /// Update Handler
        /// </summary>
        [StringType("update_handler", "Update Handler", 36, 50)]
        [Text("Update服务名")]
        public string UpdateHandler { get; set; }

        /// <summary>
        /// Delete Handler
        /// </summary>
        [StringType("delete_handler", "Delete Handler", 38, 50)]
        [Text("Delete Handler")]
        public string DeleteHandler { get; set; }

        /// <summary>
        /// List Handler
        /// </summary>
        [StringType("list_handler", "List Handler", 40, 50)]
        [Text("List Handler")]
        public string ListHandler { get; set; }

        /// <summary>
        /// Get Handler
        /// </summary>
        [StringType("get_handler", "Get Handler", 42, 50)]
        [Text("Get Handler")]
        public string GetHandler { get; set; }
        
        /// <summary>
        /// 筛选条件
        /// </summary>
        [StringType("where_condition", "筛选条件", 44, 50)]
        [Text("筛选条件")]
        public string WhereCondition { get; set; }
        
        /// <summary>
        /// 排序条件
        /// </summary>
        [StringType("sort_condition", "排序条件", 46, 50)]
        [Text("排序条件")]
        public string SortCondition { get; set; }
    }
}

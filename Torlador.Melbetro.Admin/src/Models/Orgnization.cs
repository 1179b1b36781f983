using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 组织模型类
    /// </summary>
    [Serializable]
    [Table("组织", "sys_org", "id", "key", DeleteType.BooleanCheck)]
    internal class Orgnization : BizObjectBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringType("name", "名称", 22, 100)]
        [Text("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        [StringType("code", "代码", 24, 100)]
        [Text("代码")]
        public string Code { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        [IntegerType("level", "部门等级", 26, 10, 0)]
        [Text("部门等级")]
        public int Level { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        [IntegerType("parent_id", "上级部门ID", 28, 13, 0)]
        [Text("上级部门ID")]
        public long ParentId { get; set; }

        /// <summary>
        /// 部门经理员工ID
        /// </summary>
        [IntegerType("mgr_id", "部门主管ID", 30, 13, 0)]
        [Text("部门主管ID")]
        public long ManagerStaffId { get; set; }

        /// <summary>
        /// 启用
        /// </summary>
        [IntegerType("enable", "可用", 32, 10, 0)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringType("desc", "描述", 34, 250)]
        [Text("描述")]
        public string Description { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        [StringType("from", "组织信息来源", 36, 20)]
        [Text("组织信息来源")]
        public OrgnizationFrom From { get; set; }

        /// <summary>
        /// 来源标记
        /// </summary>
        [StringType("s_flag", "来源标识", 38, 100)]
        [Text("来源标识")]
        public string SourceFlag { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
    }
}

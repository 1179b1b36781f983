/*
 * Describes one persistent object model as stored in dev_model. It holds identity strings (GUID,
 * code, name, full name), class shape (constructor flag, abstract flag, object type, base class),
 * key and title column names, and CURD and default delete settings. It also holds the backing
 * table and assembly names and three integer version numbers. Every member is an auto-property
 * whose column binding comes from a StringTypeAttribute or IntegerTypeAttribute, and nothing here
 * computes or validates a value. No property has an initializer, so strings start null, ints start
 * at 0 and bools start false. The CURD attribute on the class names ModelCURDFlag.Read and
 * DevopsController.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;
using System;
using System.ComponentModel.DataAnnotations;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 业务数据模型配置类
    /// <para>业务模型</para>
    /// </summary>
    [Serializable]
    [TableAttribute("持久化对象模型", "dev_model")]
    #region 接口声明
    [WebApi.Attributes.CURDAttribute(ModelCURDFlag.Read, typeof(DevopsController))]
    #endregion
    class Model : DevModelBase
    {
        #region 成员
        /// <summary>
        /// GUID
        /// </summary>
        [StringTypeAttribute("guid", "GUID", 20, 50)]
        [TextAttribute("GUID")]
        public string GUID { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        [StringTypeAttribute("code", "代码", 21, 30)]
        [TextAttribute("代码")]
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [StringTypeAttribute("name", "名称", 22, 100)]
        [TextAttribute("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 全名称
        /// </summary>
        [StringTypeAttribute("full_name", "全名", 24, 100)]
        [TextAttribute("全名")]
        public string FullName { get; set; }

        /// <summary>
        /// 有无参数构造函数
        /// </summary>
        [IntegerTypeAttribute("constructor", "有无参数构造函数", 26)]
        [TextAttribute("有无参数构造函数")]
        public bool Constructor { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [StringTypeAttribute("desc", "说明", 28, 250)]
        [TextAttribute("说明")]
        public string Description { get; set; }

        /// <summary>
        /// A bool stored through IntegerTypeAttribute, as Constructor is. The attribute's third
        /// argument jumps from 28 (Description) to 32 here, so 30 is not used in this class.
        /// </summary>
        [IntegerTypeAttribute("is_abstract", "抽象类", 32)]
        [TextAttribute("抽象类")]
        public bool IsAbstract { get; set; }

        /// <summary>
        /// DbObjectType enum declared with StringTypeAttribute; an instance that never sets it
        /// holds the enum's zero value.
        /// </summary>
        [StringTypeAttribute("object_type", "类型", 34, 20)]
        [TextAttribute("类型")]
        public DbObjectType ObjectType { get; set; }

        /// <summary>
        /// Base class name held as a plain string; nothing here checks it against FullName or
        /// IsAbstract, so keeping these consistent is left to whatever writes the record.
        /// </summary>
        [StringTypeAttribute("base_class", "父类", 36, 50)]
        [TextAttribute("父类")]
        public string BaseClass { get; set; }

        /// <summary>
        /// 自增主键
        /// </summary>
        [StringTypeAttribute("id_column", "自增主键", 38, 10)]
        [TextAttribute("自增主键")]
        public string IdColumn { get; set; }

        /// <summary>
        /// 字符主键
        /// </summary>
        [StringTypeAttribute("key_column", "字符主键", 40, 10)]
        [TextAttribute("字符主键")]
        public string KeyColumn { get; set; }

        /// <summary>
        /// 标题列
        /// </summary>
        [StringTypeAttribute("title_column", "标题列", 42, 20)]
        [TextAttribute("标题列")]
        public string TitleColumn { get; set; }

        /// <summary>
        /// 名称混淆算法
        /// </summary>
        [StringTypeAttribute("o_type", "名称混淆算法", 43, 20)]
        [TextAttribute("名称混淆算法")]
        public Melbetro.Core.NameObfuscateType ObfuscateType { get; set; }

        /// <summary>
        /// 基础功能标识
        /// </summary>
        [StringTypeAttribute("curd_flag", "curd权限", 44, 20)]
        [TextAttribute("curd权限")]
        public Melbetro.Core.ModelCURDFlag CurdFlag { get; set; }


        /// <summary>
        /// 删除类型
        /// </summary>
        [StringTypeAttribute("del_type", "默认删除方式", 46, 20)]
        [TextAttribute("默认删除方式")]
        public ORM.BizModel.DeleteType DefaultDeleteType { get; set; }

        /// <summary>
        /// 对象名称
        /// </summary>
        [StringTypeAttribute("table_name", "表名称", 48, 100)]
        [TextAttribute("表名称")]
        public string TableName { get; set; }

        /// <summary>
        /// 表说明
        /// </summary>
        [StringTypeAttribute("table_caption", "表说明", 50, 100)]
        [TextAttribute("表说明")]
        public string TableCaption { get; set; }

        /// <summary>
        /// 程序集名称
        /// </summary>
        [StringTypeAttribute("assembly_name", "程序集名称", 52, 100)]
        [TextAttribute("程序集名称")]
        public string AssemblyName { get; set; }

        /// <summary>
        /// 程序集全名称
        /// </summary>
        [StringTypeAttribute("assembly_f_name", "程序集", 54, 200)]
        [TextAttribute("程序集")]
        public string AssemblyFullName { get; set; }

        /// <summary>
        /// 最早版本号
        /// </summary>
        [IntegerTypeAttribute("f_ver", "最早版本号", 60)]
        [TextAttribute("最早版本号")]
        public int FirstVersion { get; set; }

        /// <summary>
        /// 最新版本
        /// </summary>
        [IntegerTypeAttribute("l_ver", "最新版本号", 62)]
        [TextAttribute("最新版本号")]
        public int LastVersion { get; set; }

        /// <summary>
        /// 当前版本
        /// </summary>
        [IntegerTypeAttribute("c_ver", "当前版本号", 64)]
        [TextAttribute("当前版本号")]
        public int CurrentVersion { get; set; }
        #endregion
    }
}

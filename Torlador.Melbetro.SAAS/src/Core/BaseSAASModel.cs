/*
 * Defines an abstract base model that adds merchant, ordering and data-source columns to
 * BizObjectBase. Each property carries a storage attribute with a column name and label, plus a
 * Text display label. The serialization constructor hands its work to the base class.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// Subclasses inherit all five mapped properties on top of BizObjectBase.
    /// </summary>
    public abstract class BaseSAASModel:BizObjectBase, ISerializable
    {
        /// <summary>
        /// 商户账户id
        /// </summary>
        [IntegerType("merch_id", "商户id", 18, 13, 0, false, "", false, false)]
        [Text("商户id")]
        public long MerchId { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [IntegerType("sort_index", "排序号", 496, 10, 0, false, "", false, false)]
        [Text("排序号")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 数据来源主机
        /// </summary>
        [StringType("from_host", "执行主机", 497, 50, "", StringFormatType.None, "", false, false)]
        [Text("执行主机")]
        public string FromHost { get; set; }

        /// <summary>
        /// 数据来源ip
        /// </summary>
        [StringType("from_app_ip", "来源IP", 498, 50, "", StringFormatType.None, "", false, false)]
        [Text("来源IP")]
        public string FromIp { get; set; }

        /// <summary>
        /// 数据来源系统id
        /// </summary>
        [StringType("from_app_id","数据来源应用", 500, 50, "", StringFormatType.None, "", false, false)]
        [Text("数据来源应用")]
        public string FromAppId { get; set; }
        /// <summary>
        /// Leaves MerchId and SortIndex at 0 and the three source strings null until they are set.
        /// </summary>
        public BaseSAASModel()
        {
        }



        /// <summary>
        /// Its own body reads nothing from info; all deserialization happens in BizObjectBase's
        /// constructor.
        /// </summary>
        public BaseSAASModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

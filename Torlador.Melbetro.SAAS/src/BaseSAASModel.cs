/*
 * Defines the abstract base for multi-tenant business objects, which adds a sort index, an owning
 * merchant id, tag columns and the host, IP, app and merchant a record came from. The owning
 * merchant id is shown outwardly as a ten-digit virtual number, which the mapped SQL expression on
 * MerchVNO computes, and MerchVKey splices that number into the object's Key. The two static
 * GetRealMerchId overloads reverse this. The string overload pulls the spliced digits back out of
 * a virtual key and passes them to the numeric overload, which subtracts the offset chosen by the
 * number's two leading digits. SetTermialAndState stamps the audit and ownership fields from the
 * requesting terminal.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.SAAS.Terminals;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.SAAS {
    /// <summary>
    /// 基础SAAS模型
    /// </summary>
    public abstract class BaseSAASModel : BizObjectBase {
        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 201, 10, 0, false)]
        [Text("排序号", LangCode.en_US )]
        public virtual int SortIndex { get; set; }
        /// <summary>
        /// 所属商户id
        /// </summary>
        [IntegerType("merch_id", "所属商户id", 202, 13, 0, false)]
        [Text("所属商户id", LangCode.en_US )]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public long MerchId { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanRead, "mission")]
        [RedundanceProperty("merch_v_no", "商户编号", 203, "IIF(merch_id<=0,'0000000000',IIF(merch_id<1000,6597820563,IIF(merch_id<10000,8264305871,IIF(merch_id<100000,9681075436,IIF(merch_id<1000000,5860217243,IIF(merch_id<10000000,7901893146,1075463429))))))+merch_id", 10)]
        [Text("商户编号", LangCode.en_US )]
        public virtual string MerchVNO { get; set; } = "0000000000";
        /// <summary>
        /// 商户虚拟Key
        /// </summary>
        [PropertyView(ViewFlag.Default)]
        [RedundanceProperty("merch_v_key", "商户虚拟Key", 204, 40, BaseDataType.Text)]
        [Text("商户虚拟Key", LangCode.en_US)]
        public string MerchVKey {
            get {
                if(!String.IsNullOrEmpty(MerchVNO)) {
                    // Each hyphen-separated segment of Key keeps all but its last two characters,
                    // and those are replaced by the two MerchVNO characters at position index*2,
                    // so segment 0 takes characters 0-1, segment 1 takes characters 2-3, and so
                    // on. A ten-character MerchVNO therefore covers at most five segments, and
                    // every segment needs at least two characters for Substring to succeed.
                    return string.Join('-', base.Key.Split('-').Select((p, index) => { return p.Substring(0, p.Length - 2) + MerchVNO.Substring(index * 2, 2); }).ToArray());
                }
                // A null or empty MerchVNO yields an empty string rather than the raw Key.
                return "";
            }
        }
        /// <summary>
        /// 标签, 用于数据查询过滤
        /// </summary>
        [StringType("tags_meb", "标签", 302, 250)]
        [Text("标签", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public string TagsForMember { get; set; }
        /// <summary>
        /// 标签, 用于数据查询过滤
        /// </summary>
        [StringType("tags_merch", "标签", 304, 250)]
        [Text("标签", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public string TagsForMerchant { get; set; }
        /// <summary>
        /// 数据创建来源的执行主机
        /// </summary>
        [StringType("from_host", "执行主机", 494, 50)]
        [Text("执行主机", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public string FromHost { get; set; }
        /// <summary>
        /// 数据来源地址
        /// </summary>
        [StringType("from_app_ip", "来源IP", 496, 50)]
        [Text("来源IP", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public string FromIp { get; set; }
        /// <summary>
        /// 数据来源应用归属商户ID
        /// </summary>
        [IntegerType("from_merch_id", "数据来源应用归属商户ID", 498, 13, 0, false)]
        [Text("数据来源应用归属商户ID", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public long FromMerchId { get; set; }
        /// <summary>
        /// 数据来源应用
        /// </summary>
        [StringType("from_app_id", "数据来源应用", 500, 50)]
        [Text("数据来源应用", LangCode.en_US)]
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail)]
        public string FromAppId { get; set; }
        /// <summary>
        /// 初始化一个<see cref="BaseSAASModel"/>类型的新实例
        /// </summary>
        public BaseSAASModel() {

        }

        /// <summary>
        /// 初始化一个<see cref="BaseSAASModel"/>类型的新实例
        /// </summary>
        /// <param name="info">存储序列化所需的数据</param>
        /// <param name="context">序列化流的源和目标</param>
        public BaseSAASModel(SerializationInfo info, StreamingContext context) : base(info, context) {

        }
        /// <summary>
        /// 根据请求终端信息设置操作状态
        /// </summary>
        /// <param name="terminal">请求终端信息</param>
        /// <param name="objectState">对象状态</param>
        public void SetTermialAndState(ISessionRequestTerminal terminal, ObjectStateType objectState) {
            // The object state is set before any terminal fields are copied.
            this.SetState(objectState);

            // The cast to ISAASRequestTerminal throws if the terminal does not implement that
            // interface.
            this.FromAppId = ((ISAASRequestTerminal)terminal).FromUnionAppId;
            this.FromIp = terminal.FromIp;
            // Takes the first entry returned by SysMonitor.GetInternalIp(true).
            this.FromHost = SysMonitor.GetInternalIp(true)[0];

            // Only Modify and Create assign anything further, so any other state leaves the
            // creator, modifier and merchant fields untouched.
            switch (objectState) {
                case ObjectStateType.Modify:
                    // Terminal types are tested in the order merchant user, member, admin, so a
                    // terminal implementing more than one of them takes the first match.
                    if(terminal is IMerchantUserTerminal) {
                        var mut = (IMerchantUserTerminal)terminal;
                        this.Modifier = mut.UserKey;
                    }
                    else if(terminal is IMemberTerminal) {
                        var mt = (IMemberTerminal)terminal;
                        this.Modifier = mt.UserKey;
                    }
                    else if(terminal is IAdminUserTerminal) {
                        var ut = (IAdminUserTerminal)terminal;
                        this.Modifier = ut.UserKey;
                    }
                    break;
                case ObjectStateType.Create:
                    // FromMerchId is recorded on every create, whatever the terminal type.
                    this.FromMerchId = ((ISAASRequestTerminal)terminal).FromMerchantId;
                    if(terminal is IMerchantUserTerminal) {
                        var mut = (IMerchantUserTerminal)terminal;
                        this.Creator = mut.UserKey;
                        this.MerchId = mut.MerchantId;
                    }
                    else if(terminal is IMemberTerminal) {
                        var mt = (IMemberTerminal)terminal;
                        this.Creator = mt.UserKey;
                        this.MerchId = mt.MerchantId;
                    }
                    else if(terminal is IAdminUserTerminal) {
                        var ut = (IAdminUserTerminal)terminal;
                        // Admin terminals set only the creator, so MerchId keeps whatever value it
                        // already had.
                        this.Creator = ut.UserKey;
                    }
                    break;
            }
        }
        /// <summary>
        /// 根据商户虚拟编号换取商户ID<br />
        /// 按前两位数字确定偏移量后还原真实编号
        /// </summary>
        /// <param name="merchVNO">商户虚拟编号</param>
        /// <returns></returns>
        internal static long GetRealMerchId(long merchVNO) {
            long realId = 0;
            // Any value below 1,000,000,000, which covers fewer than ten digits, zero and
            // negatives, maps to 0.
            if(merchVNO < 1000000000) {
                return realId;
            }
            // Example: merch_id 500 falls in the under-1000 branch of the MerchVNO expression,
            // giving 6597820563 + 500 = 6597821063. Its head "65" then selects the same offset
            // here, and 6597821063 - 6597820563 returns 500.
            var head = merchVNO.ToString().Substring(0, 2);
            // Any head not listed, including those produced by the last branch of the MerchVNO
            // expression, falls to the default offset.
            realId = head switch {
                "65" => merchVNO - 6597820563,
                "82" => merchVNO - 8264305871,
                "96" => merchVNO - 9681075436,
                "58" => merchVNO - 5860217243,
                "79" => merchVNO - 7901893146,
                _ => merchVNO - 1075463429,
            };



            return realId;

        }
        /// <summary>
        /// 根据商户虚拟Key换取商户ID
        /// </summary>
        /// <param name="merchVKey">商户虚拟Key</param>
        /// <returns></returns>
        internal static long GetRealMerchId(string merchVKey) {
            // Concatenates the last two characters of each key segment, reversing how MerchVKey
            // spliced them in, and a segment shorter than two characters makes Substring throw. If
            // the joined text is not a valid long, TryParse leaves realId at 0, which the numeric
            // overload then returns as 0.
            long.TryParse(string.Join(string.Empty, merchVKey.Split('-').Select(p => { return p.Substring(p.Length - 2, 2); }).ToArray()).Trim(' '), out var realId);
            return GetRealMerchId(realId);
        }
    }
}

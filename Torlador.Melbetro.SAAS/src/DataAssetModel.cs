/*
 * Defines a data asset model on the SAAS base model, whose attributes map the name, category and
 * identifier to redundant columns and the level to a string column. The parameterless constructor
 * fills in defaults: the name copies the model title, and while the level is Unset it is taken
 * from a DataAssetAttribute on the concrete class. The serialization constructor only passes
 * through to the base and applies none of these defaults.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.SAAS.Attributes;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 数据资产模型类实现
    /// </summary>
    public class DataAssetModel : BaseSAASModel, IDataAsset
    {
        /// <summary>
        /// 资产名称
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.HiddenOnList, "default")]
        [RedundanceProperty("asset_name", "资产名称", 197, "{{=TitleColumn}}", 300)]
        [Text("资产名称", LangCode.zh_CN)]
        public string AssetName { get; set; }

        /// <summary>
        /// 资产分类
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.HiddenOnList, "default")]
        [RedundanceProperty("asset_cate", "资产分类", 198, "'{{=TokenPrefix}}'", 300)]
        [Text("资产分类", LangCode.zh_CN)]
        public string AssetCategory { get; set; }

        /// <summary>
        /// 资产标识
        /// </summary>
        [RedundanceProperty("asset_vid", "资产标识", 199, "asset_cate + IIF(merch_id<=0,'0000000000',IIF(merch_id<1000,6597820563,IIF(merch_id<10000,8264305871,IIF(merch_id<100000,9681075436,IIF(merch_id<1000000,5860217243,IIF(merch_id<10000000,7901893146,1075463429))))))+merch_id", 10)]
        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnList | ViewFlag.VisbileOnDetail, "default")]//资产标识行详情界面显示
        [Text("资产标识", LangCode.zh_CN)]
        public string AssetID { get; set; }

        /// <summary>
        /// 资产等级
        /// </summary>
        [StringType("da_level", "资产等级", 200, 20, "", default(StringFormatType), "", false, false)]
        [Text("资产等级", LangCode.zh_CN)]
        public DataAssetLevel AssetLevel { get; set; }

        /// <summary>
        /// 实体类的构建函数
        /// </summary>
        public DataAssetModel()
        {
            // The name starts out equal to the title, and a caller can overwrite it after
            // construction.
            this.AssetName = GetTitle();//默認資產名稱與標題相同
            if (AssetLevel == DataAssetLevel.Unset)
            {
                // GetType() returns the runtime type, so a subclass of DataAssetModel reads the
                // attribute on its own declaration rather than only this class.
                var asset_atr = GetType().GetCustomAttribute<SAAS.Attributes.DataAssetAttribute>();
                // Without the attribute the level stays Unset.
                if (asset_atr != null)
                {
                    AssetLevel = asset_atr.DefaultLevel;
                }
            }
        }


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public DataAssetModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

using Torlador.Melbetro.SAAS.Attributes;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// The runtime counterpart of DataAssetAttribute. AssetLevel defaults to Unset (0) when not
    /// assigned.
    /// </summary>
    public interface IDataAsset
    {
        /// <summary>
        /// 数据资产ID
        /// </summary>
        string AssetID { get; set; }

        /// <summary>
        /// 数据资产名
        /// </summary>
        string AssetName { get; set; }

        /// <summary>
        /// 数据资产等级
        /// </summary>
        DataAssetLevel AssetLevel { get; set; }

        /// <summary>
        /// 数据资产分类
        /// </summary>
        string AssetCategory { get; set; }
    }
}

/*
 * Contract for a data asset record: identifier, name, category and a DataAssetLevel grading.
 */
using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// 建议国家市场监督管理总局指出，企业数据资产是指由企业拥有或控制的，能够为企业带来经济和社会价值，
    /// 以电子或其他方式记录的数据和信息资源。企业数据资产包括符合资产基本特征，
    /// 可计量、可运营等数据资源，以及上述资源加工形成的数据产品等信息资产。
    /// </summary>
    public interface IDataAsset
    {
        string AssetID { get; set; }

        string AssetName { get; set; }

        DataAssetLevel AssetLevel { get; set; }

        string AssetCategory { get; set; }
    }
}

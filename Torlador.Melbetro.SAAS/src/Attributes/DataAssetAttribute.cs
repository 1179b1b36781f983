/*
 * Marks a class as a data asset with a required default protection level; Feature falls back to
 * DataAssetFeature.None when the constructor is called without it.
 */
namespace Torlador.Melbetro.SAAS.Attributes
{
    /// <summary>
    /// 数据资产（每个类中的字段的列表）
    /// 使用[AssetLevel],[AssetCategory],[AssetName]的标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple =false, Inherited =false)]
    public class DataAssetAttribute : Attribute
    {
        public DataAssetLevel DefaultLevel { get; private set; }
        /// <summary>
        /// DataAssetFeature values are distinct bits, so several features can be OR-ed into this
        /// one value.
        /// </summary>
        public DataAssetFeature Feature { get; private set; }

        public DataAssetAttribute(DataAssetLevel defaultLevel, DataAssetFeature feature = DataAssetFeature.None)
        {
            DefaultLevel = defaultLevel;
            Feature= feature;
        }
    }
}

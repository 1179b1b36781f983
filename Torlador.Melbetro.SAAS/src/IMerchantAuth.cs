namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 商户授权
    /// </summary>
    public interface IMerchantAuth
    {
        /// <summary>
        /// 商户的key
        /// </summary>
        string MerchKey { get; set; }


        /// <summary>
        /// 最大用户数量
        /// <para>商户管理后台的用户</para>
        /// </summary>
        int MaxUserCount { get; set; }

        /// <summary>
        /// 最大门店数量
        /// </summary>
        int MaxStoreCount { get; set; }

        /// <summary>
        /// 最大关联的应用数量
        /// </summary>
        int MaxUnAppCount { get; set; }

        /// <summary>
        /// 最大商品数量
        /// </summary>
        int MaxGoodsCount { get; set; }

        /// <summary>
        /// 是否可以成为卖家
        /// </summary>
        bool IsSeller { get; set; }

        /// <summary>
        /// 是否可以成为代理商
        /// </summary>
        bool IsAgent { get; set; }

        /// <summary>
        /// 是否可以成为供应商
        /// </summary>
        bool IsSupplier { get; set; }

        /// <summary>
        /// 阿里云OSS-数据私有化
        /// <para>不得使用公共的Bucket，所有数据归属到商户专属的OSS空间内</para>
        /// </summary>
        bool OssDataPrivatization { get; set; }

        /// <summary>
        /// 数据库独享（Ignore）
        /// <para>不得使用公共的数据库库，所有数据归属到商户专属的库库中</para>
        /// </summary>
        bool DatabasePrivatization { get; set; }


        /// <summary>
        /// 授权过期时间
        /// </summary>
        int ExpireAt { get; set; }


    }
}

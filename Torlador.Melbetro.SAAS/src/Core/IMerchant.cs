/*
 * Describes a merchant. Only Id and Key have setters; every other property is read-only through
 * this interface.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 平台商户的定义
    /// </summary>
    public interface IMerchant
    {
        long Id { get; set; }
        string Key { get; set; }
        string MerchantNo { get; }
        int Status { get; }
        string Name { get; }
        string Address { get; }
        string Telephone { get; }
        int CategoryId { get; }
        /// <summary>
        /// Held as an int, unlike the long LastUpdateTime fields on the app types.
        /// </summary>
        int ExpireTime { get; }
        string Logo { get; }
        long GroupId { get; }
        string Desc { get; }
        string Country { get; }
        string Province { get; }
        string City { get; }
        string District { get; }
        int MaxStoreCount { get; }
    }
}

/*
 * Plain property bag implementing IMerchantAuth: a merchant key paired with count limits, role
 * flags, privatization switches and an integer ExpireAt, with no logic or validation of its own.
 */
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Entities
{
    class MerchantAuthInfo : IMerchantAuth
    {
        public string MerchKey { get; set; }

        public int MaxUserCount { get; set; }

        public int MaxStoreCount { get; set; }

        public int MaxUnAppCount { get; set; }
	
		public int MaxGoodsCount { get; set; }

		public bool IsSeller { get; set; }

        public bool IsAgent { get; set; }

        public bool IsSupplier { get; set; }

        public bool OssDataPrivatization { get; set; }

        public bool DatabasePrivatization { get; set; }

        public int ExpireAt { get; set; }
    }
}

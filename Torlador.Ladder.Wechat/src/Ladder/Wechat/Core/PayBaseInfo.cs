/*
 * Abstract base for WeChat payment models. It holds the app id, merchant id and pay key, and
 * offers a random-string helper used for nonces.
 */
using Torlador.Melbetro.BizModel;
using System;
using System.Security.Cryptography;

namespace Torlador.Ladder.Wechat.Core
{

    /// <summary>
    /// 统一支付信息抽象类
    /// </summary>
    public abstract class PayBaseInfo : BizObjectBase, IPayBaseInfo, IWechatModel
    {

        /// <summary>
        /// 应用AppId
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public string MerchId { get; set; }

        /// <summary>
        /// 商户密钥(如需退款请保管好密钥)
        /// </summary>
        public string PayKey { get; set; }

        /// <summary>
        /// 获取随机字符串
        /// </summary>
        /// <param name="length"></param>
        protected string GetRandomString(int length = 15)
        {
            // A zero or negative length gives an empty string.
            if (length < 1)
            {
                return string.Empty;
            }
            var r = RandomNumberGenerator.Create();
            var randBytes = new byte[8];
            // Keeps the low five bits, an index from 0 to 31 into the 32-character alphabet below.
            ulong charMask = 31; // 五位
            ulong rand = 0;
            int c = 0;
            // Capacity is rounded up to a multiple of five, e.g. length 15 gives (15/5+1)*5 = 20.
            var chars = new System.Text.StringBuilder((length / 5 + 1) * 5);
            while (chars.Length < length)
            {
                r.GetBytes(randBytes);
                // Zeroing the top three bytes leaves a 40-bit value, so each draw gives at most
                // eight characters; length 15 needs at least two draws.
                randBytes[5] = randBytes[6] = randBytes[7] = 0;
                rand = BitConverter.ToUInt64(randBytes, 0);
                // Stops as soon as the remaining bits are all zero, so a single draw can give
                // fewer than eight characters.
                for (; rand > 0 && chars.Length < length; rand >>= 5)
                {
                    c = (int)(charMask & rand);
                    chars.Append("ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[c]);
                }
            }
            return chars.ToString();
        }

        protected PayBaseInfo()
        {
        }
    }
}

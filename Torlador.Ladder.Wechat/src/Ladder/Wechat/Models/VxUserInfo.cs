/*
 * User profile record for vx_user_info. It holds the session key, openid, profile fields,
 * watermark values and phone numbers.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;
using Torlador.Ladder.Wechat.Core;

namespace Torlador.Ladder.Wechat.Models
{
	[Table("微信用户信息", "vx_user_info", "id")]
	public class VxUserInfo : BizObjectBase, IWechatModel
	{
        public string SessionKey { get; set; }

        public string OpentId { get; set; }

        public string NickName { get; set; }

        /// <summary>
        /// Mobile is read-only: it returns PhoneNumber when that is non-empty and PurePhoneNumber
        /// otherwise, so with both empty it gives back PurePhoneNumber's null or empty value.
        /// </summary>
        [PropertyFlag(PropertyFlag.IN_FILTER_LIST)]
        public string Mobile {
            get
            {
                if (!string.IsNullOrEmpty(PhoneNumber))
                {
                    return PhoneNumber;
                }
                return PurePhoneNumber;
            } }

        public string Gender { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Language { get; set; }

        public string AvatarUrl { get; set; }

        public string UnionId { get; set; }

        /// <summary>
        /// Both watermark values are kept as strings, the timestamp included.
        /// </summary>
        public string WatermarkAppId { get; set; }
        public string WatermarkTimestamp { get; set; }


        public string PhoneNumber { get; set; }

        /// <summary>
        /// 没有区号的手机号
        /// </summary>
        public string PurePhoneNumber { get; set; }

        /// <summary>
        /// 区号
        /// </summary>
        public string CountryCode { get; set; }
    }
}

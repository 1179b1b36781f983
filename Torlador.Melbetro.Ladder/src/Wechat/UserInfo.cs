/*
 * Stores a WeChat user, with session key, profile fields, watermark data and phone numbers, in a
 * table that the ORM maps through attributes.
 */
using System.Web;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.ClassModel;

using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// 微信用户
    /// </summary>
    [Table("微信用户信息", "wx_user_model", "id")]
    public class UserInfo : BizObjectBase, ILadderModel
    {
        public string SessionKey { get; set; }

        public string OpentId { get; set; }

        public string NickName { get; set; }

        /// <summary>
        /// Marked as visible on lists. It has no setter and is derived from the two phone fields.
        /// </summary>
        [PropertyFlag(PropertyFlag.VisbileOnList)]
        public string Mobile
        {
            get
            {
                // Falls back to PurePhoneNumber when PhoneNumber is null or empty. For example,
                // PhoneNumber "" and PurePhoneNumber "p" give "p".
                return string.IsNullOrEmpty(PhoneNumber) ? PurePhoneNumber : PhoneNumber;
            }
        }

        /// <summary>
        /// 性别 0：未知、1：男、2：女
        /// </summary>
        public string Gender { get; set; }

        public string City { get; set; }

        public string Province { get; set; }

        public string Country { get; set; }

        public string Language { get; set; }

        public string AvatarUrl { get; set; }

        public string UnionId { get; set; }

        /// <summary>
        /// 微信开放平台AppId.
        /// </summary>
        public string WatermarkAppId { get; set; }

        /// <summary>
        /// 数据获取时间戳。
        /// </summary>
        public string WatermarkTimestamp { get; set; }

        /// <summary>
        /// 用户绑定的手机号（国外手机号会有区号）
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 没有区号的手机号。
        /// </summary>
        public string PurePhoneNumber { get; set; }
        /// <summary>
        /// 区号，例如86
        /// </summary>
        public string CountryCode { get; set; }
    }
}

using Torlador.Melbetro.ORM;
using System;

namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// Customer record; Id and Key are read-only, every descriptive field is settable.
    /// </summary>
    public interface ICustomer
    {

        long Id { get; }

        String Key { get; }

        /// <summary>
        /// 客户名称
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// 统一社会信用码
        /// </summary>
        String LicenseNo { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        String Email { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        String Telephone { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        String Category { get; set; }

        /// <summary>
        /// 法人
        /// </summary>
        String LegalPerson { get; set; }

        /// <summary>
        /// 营业执照
        /// </summary>
        String LicenseCopy { get; set; }

        /// <summary>
        /// 公司地址
        /// </summary>
        String Address { get; set; }

        /// <summary>
        /// 经营地址
        /// </summary>
        String BusinessAddress { get; set; }

        /// <summary>
        /// The location fields run from District up to Country as free text, with no codes
        /// enforced.
        /// </summary>
        String District { get; set; }

        String City { get; set; }

        String Province { get; set; }

        String Country { get; set; }
    }
}

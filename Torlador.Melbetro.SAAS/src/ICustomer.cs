namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 顾客
    /// </summary>
    public interface ICustomer
    {
        /// <summary>
        /// Id and Key are read only; the other fields are editable.
        /// </summary>
        long Id { get; }

        string Key { get; }

        string Name { get; set; }

        /// <summary>
        /// 社会信用代码
        /// </summary>
        string LicenseNo { get; set; }

        string Email { get; set; }

        string Telephone { get; set; }

        /// <summary>
        /// 机构类型
        /// <para>一批单位，二批单位，下级单位</para>
        /// </summary>
        string Category { get; set; }
        /// <summary>
        /// 法定代表人
        /// </summary>
        string LegalPerson { get; set; }

        /// <summary>
        /// 营业执照照片
        /// </summary>
        string LicenseCopy { get; set; }

        /// <summary>
        /// 注册地址
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// 经营地址
        /// </summary>
        string BusinessAddress { get; set; }

        /// <summary>
        /// District, City, Province and Country are free-text strings with no format enforced here.
        /// </summary>
        string District { get; set; }

        string City { get; set; }

        string Province { get; set; }

        string Country { get; set; }
    }
}

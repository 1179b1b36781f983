namespace Torlador.Melbetro.Security
{
    /// <summary>
    /// 公钥格式
    /// </summary>
    public enum PublicKeyFormat
    {
        /// <summary>
        /// PKCS1导出的格式为（BEGIN RSA PUBLIC KEY）
        /// </summary>
        PKCS1 = 0,
        /// <summary>
        /// 目前常用的SPKI导出的格式为（BEGIN PUBLIC KEY）
        /// 也是Java较为常用的格式
        /// </summary>
        SPKI = 1,
    }
}

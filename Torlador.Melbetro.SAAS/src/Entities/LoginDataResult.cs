namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// 第三方应用授权登录检查结果 (Global SDK 的 GetMemberForLogin/GetMerchantUserForLogin 返回, 按同名属性复制)
    /// </summary>
    public class LoginDataResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}

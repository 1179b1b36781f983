using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Developer.Entities
{
    /// <summary>
    /// 客户端应用所属单位（页面版权、技术支持信息）
    /// </summary>
    public class ClientAppOwner : IClientAppOwner
    {
        public string Key { get; set; }
        public string CompanyName { get; set; }
        public string CopyRight { get; set; }
        public int CopyRightYear { get; set; }
        public string TechSupplier { get; set; }
        public string KfLinkUrl { get; set; }
        public string SupportEmail { get; set; }
    }
}

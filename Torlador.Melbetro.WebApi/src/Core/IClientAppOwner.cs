namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// Company and support details of a client app owner.
    /// </summary>
    public interface IClientAppOwner
    {
        string Key { get; }

        string CompanyName { get; }
        string CopyRight { get; }
        int CopyRightYear { get; }
        string TechSupplier { get; }

        string KfLinkUrl { get; }
        string SupportEmail { get; }
    }
}

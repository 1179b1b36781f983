namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// Read-only values handed to a obroren app template when it is rendered.
    /// </summary>
    public interface IUnionAppInfoForTemplate
    {
        string ObrorenVersion { get; }
        string ObrorenHost { get; }
        string UnionAppId { get; }
        string Authorization { get; }
        string CompanyName { get; }
        string CopyRight { get; }
        int CopyRightYear { get; }
        string BeiAnNO { get; }
        string TechSupplier { get; }
        string KF { get; }
    }
}

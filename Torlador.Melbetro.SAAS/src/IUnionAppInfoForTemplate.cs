namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 用于渲染模板的应用基本信息
    /// </summary>
    public interface IUnionAppInfoForTemplate
    {
        /// <summary>
        /// Values that are rendered into page templates.
        /// </summary>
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

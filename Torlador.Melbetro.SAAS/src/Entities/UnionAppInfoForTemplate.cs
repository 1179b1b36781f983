namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// Values passed to page templates; strings default to empty so templates never get null.
    /// </summary>
    public class UnionAppInfoForTemplate : IUnionAppInfoForTemplate
    {
        public string ObrorenVersion { get; set; } = "";

        public string ObrorenHost { get; set; } = "";

        public string UnionAppId { get; set; } = "";

        public string Authorization { get; set; } = "";

        public string CompanyName { get; set; } = "";

        public string CopyRight { get; set; } = "";

        /// <summary>
        /// 0 is the default when no year is set.
        /// </summary>
        public int CopyRightYear { get; set; } = 0;

        public string BeiAnNO { get; set; } = "";

        public string TechSupplier { get; set; } = "";

        public string KF { get; set; } = "";
    }
}

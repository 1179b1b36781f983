using Torlador.PelroLix.Core;

namespace Torlador.PelroLix.Entities;

/// <summary>
/// 企业应用站点信息
/// </summary>
public class UnionAppInfoForTemplate:IUnionAppInfoForTemplate
{
	/// <summary>
	/// 版本号
	/// </summary>
	public string ObrorenVersion { get; set; } = "";

	/// <summary>
	/// 站点域名
	/// </summary>
	public string ObrorenHost { get; set; } = "";

    /// <summary>
    /// 企业应用唯一标识
    /// </summary>
	public string UnionAppId { get; set; } = "";

    /// <summary>
    /// 企业应用授权
    /// </summary>
	public string Authorization { get; set; } = "";

    /// <summary>
    /// 企业名称
    /// </summary>
	public string CompanyName { get; set; } = "";

    /// <summary>
    /// 版权所属机构
    /// </summary>
	public string CopyRight { get; set; } = "";

    /// <summary>
    /// 备案编号
    /// </summary>
	public string BeiAnNO { get; set; } = "";

    /// <summary>
    /// 技术支持商
    /// </summary>
	public string TechSupplier { get; set; } = "";

    /// <summary>
    /// 客服链接
    /// </summary>
	public string KF { get; set; } = "";

    /// <summary>
    /// 版权年
    /// </summary>
	public int CopyRightYear { get; set; }
}

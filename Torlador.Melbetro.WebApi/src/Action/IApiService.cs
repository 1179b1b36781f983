namespace Torlador.Melbetro.WebApi.Action
{
	/// <summary>
	/// Per-endpoint settings: route template, HTTP method, and which token, authorization,
	/// permission and logging checks apply.
	/// </summary>
	public interface IApiService
	{
		string Template { get; }
		string Method { get; }
		/// <summary>
		/// 功能说明
		/// </summary>
		string Description { get; }
		/// <summary>
		/// token校验类型
		/// </summary>
		TokenCheckType CheckToken { get; }
		/// <summary>
		/// 授权校验类型
		/// </summary>
		AuthorizationCheckType CheckAuthorization { get; }
		/// <summary>
		/// 权限校验类型
		/// </summary>
		PermissionCheckType CheckPermission { get; }
		/// <summary>
		/// 日志记录状态
		/// </summary>
		ApiLogStatus LogStatus { get; }
		/// <summary>
		/// 是否屏蔽该功能
		/// </summary>
		bool IsBlock { get; }
		/// <summary>
		/// 屏蔽显示消息
		/// </summary>
		string BlockMsg { get; }
	}
}

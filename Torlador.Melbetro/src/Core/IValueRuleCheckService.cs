namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 值检查验证服务接口
    /// </summary>
    public interface IValueRuleCheckService : IService
    {
        /// <summary>
        /// 检查验证
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        IValueRuleCheckResult Validate(IValueRule rule, object? value);
    }
}

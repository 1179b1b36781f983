namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 值规则检查验证结果
    /// </summary>
    public interface IValueRuleCheckResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// 检查结果信息
        /// </summary>
        string Message { get; }

    }
}

namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 内部服务执行策略
    /// </summary>
    public enum ServiceExecutePolicy
    {
        /// <summary>
        /// 至多执行一次，找到符合条件的就结束
        /// </summary>
        MaxOnce = 0,
        /// <summary>
        /// 至少执行一次，找到第一个符合条件的后依然会执行所有需循环判断直到首个匹配项
        /// </summary>
        MinOnce = 1,
        /// <summary>
        /// 执行所有符合条件的，循环所有项去匹配处理
        /// </summary>
        All = 2
    }
}

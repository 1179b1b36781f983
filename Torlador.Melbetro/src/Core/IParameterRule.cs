using System.Reflection;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 参数规则
    /// </summary>
    public interface IParameterRule : IValueRule
    {
        /// <summary>
        /// 参数信息
        /// </summary>
        ParameterInfo Owner { get; }

        /// <summary>
        /// 参数值的空格清理方式
        /// </summary>
        SpaceTrimType TrimType { get; set; }

    }
}

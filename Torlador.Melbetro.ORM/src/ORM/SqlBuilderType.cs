using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 构建SQL语句模式
    /// </summary>
    public enum SqlBuilderType
    {
        /// <summary>
        /// 不使用参数模式
        /// </summary>
        NotParameter = 0,
        /// <summary>
        /// 使用参数模式
        /// </summary>
        UsingParameter = 1,
        /// <summary>
        /// 事务语句模式
        /// </summary>
        ForTransaction = 2 ,
    }
}

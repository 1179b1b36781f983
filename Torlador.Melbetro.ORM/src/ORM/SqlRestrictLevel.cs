using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// SQL服务约束等级
    /// </summary>
    public enum SqlRestrictLevel
    {
        /// <summary>
        /// 不做任何限制的模式,可以对数据库进行任意操作。
        /// </summary>
        None = 0,
        /// <summary>
        /// 在执行本次更新操作后，本次更新对象的ID不能存在于数据库中而且至少有一个ID存在。
        /// </summary>
        UpdateInExists = 1,
        /// <summary>
        /// 在执行本次插入操作后，被插入对象的ID不能存在于数据库中或者至少有一个ID不存在。
        /// </summary>
        InsertInNotExists = 2,
        /// <summary>
        /// 更新模式和插入模式的同时涉及。
        /// </summary>
        All = 3,
    }
}

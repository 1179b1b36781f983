namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 表修改类型
    /// </summary>
    public enum AlterTypes
    {
        #region 已使用

        /// <summary>
        /// 无操作。
        /// </summary>
        None,
        /// <summary>
        /// 删除列。
        /// </summary>
        Drop,
        /// <summary>
        /// 增加列。
        /// </summary>
        Add,
        /// <summary>
        /// 修改列。
        /// </summary>
        Modify,

        #endregion
    }

}

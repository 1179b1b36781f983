namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 数据对象实体成员类型
    /// </summary>
    public enum FieldNameMemberType
    {
        /// <summary>
        /// 数据列名
        /// </summary>
        ColumnName,
        /// <summary>
        /// 属性名
        /// </summary>
        PropertyName
    }
}

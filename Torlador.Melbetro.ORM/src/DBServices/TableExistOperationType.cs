namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库表已存在操作方式
    /// </summary>
    public enum TableExistOperationType
    {
        /// <summary>
        /// How table creation treats a table that already exists. Return is the default (0) value.
        /// </summary>
        Return,
        Alter,
        AlterAndDropColumn,
        /// <summary>
        /// Removes the existing object before it is created again. Any data it held is lost.
        /// </summary>
        Drop,
        // the name the Developer plug-in (014) uses
        DROP_AND_RECREATE = Drop,
        // the name the Logger plug-in (016) uses: create the table when it is missing, leave an existing one as it is
        CheckAndCreate = Return,
        // the name the Workflow plug-in (027) uses: drop and create again
        Recreate = Drop
    }
}

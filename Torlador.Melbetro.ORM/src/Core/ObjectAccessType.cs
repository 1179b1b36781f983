/*
 * Names whether a database object may be read, written, both, or neither.
 */
namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 数据库对象的访问类型
    /// </summary>
    public enum ObjectAccessType
    {
        None,
        Read,
        Write,
        ReadAndWrite

    }
}

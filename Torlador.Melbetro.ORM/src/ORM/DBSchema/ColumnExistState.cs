/*
 * Column existence in three states; Unknown (0) is the enum's default value.
 */
namespace Torlador.Melbetro.ORM.DBSchema;

public enum ColumnExistState
{
    NotExists = -1,
    Unknown   = 0,
    Exists    = 1,
}

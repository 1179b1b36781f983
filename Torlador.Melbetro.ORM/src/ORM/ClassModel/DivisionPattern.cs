/*
 * Ways a table route divides data, as single bits: 1, 2 and 4.
 */
namespace Torlador.Melbetro.ORM.ClassModel;

public enum DivisionPattern
{
    TableNameSuffix = 0x1,
    TableName =       0x2,
    DbSession =       0x4
}

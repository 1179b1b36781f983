/*
 * Lists database failure kinds: unknown, connection error, missing table, missing column.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.DBServices
{
    public enum DbExceptionType
    {
        Unknown,
        ConnectionError,
        TableNotExists,
        ColumnNotExists
    }
}

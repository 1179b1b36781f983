/*
 * String data type with a format and a length.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IStringType : IDataType
{
    StringFormatType Format { get; }

    int Length { get; }
}

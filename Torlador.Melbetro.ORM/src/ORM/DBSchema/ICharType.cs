/*
 * Data type for fixed-length characters, carrying a string format.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface ICharType : IDataType
{
    StringFormatType Format { get; set; }
}

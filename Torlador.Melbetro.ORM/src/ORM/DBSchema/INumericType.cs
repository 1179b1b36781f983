/*
 * Numeric data type with a total length and a scale.
 */
namespace Torlador.Melbetro.ORM.DBSchema;

public interface INumericType : IDataType
{
    int Length { get; }

    int Scale { get; }
}

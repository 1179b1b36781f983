namespace Torlador.Melbetro.ORM.DBSchema;

/// <summary>
/// Date and time type; PrecisionMS gives the digits kept below the second.
/// </summary>
public interface IDateTimeType : IDataType
{
    int PrecisionMS { get; }
}

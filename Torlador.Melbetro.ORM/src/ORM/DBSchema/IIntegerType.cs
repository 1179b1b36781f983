/*
 * Integer data type marked as identity or not.
 */
namespace Torlador.Melbetro.ORM.DBSchema;

public interface IIntegerType : IDataType
{
    bool Identity { get; set; }
}

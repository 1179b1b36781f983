/*
 * Internal source of values by name, with a separate null test for each name.
 */
namespace Torlador.Melbetro.ORM.ClassModel;

internal interface IObjectBuilderDataSource
{
    object? GetValue(string name);

    bool IsNull(string name);
}

/*
 * Internal target into which an object builder writes values by property name.
 */
namespace Torlador.Melbetro.ORM.ClassModel;

internal interface IObjectBuilderDataBound
{
    void SetPropertyValue(string name, object? value);
}

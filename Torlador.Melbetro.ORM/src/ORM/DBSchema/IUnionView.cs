namespace Torlador.Melbetro.ORM.DBSchema;

/// <summary>
/// View built as the union of the tables of its sub models.
/// </summary>
public interface IUnionView : IView
{
}

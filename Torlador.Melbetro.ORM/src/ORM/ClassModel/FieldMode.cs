namespace Torlador.Melbetro.ORM.ClassModel;

/// <summary>
/// Whether a view field is merged into or extends the source field.
/// </summary>
public enum FieldMode
{
    Merge,
    Extend,
    // the joined model's text column (ForeignerKeyAttribute.TextColumnFormatString); the DB services' join views read it
    Text = -1
}

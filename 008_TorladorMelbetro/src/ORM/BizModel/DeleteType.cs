namespace Torlador.Melbetro.ORM.BizModel;

/// <summary>
/// How a record is removed: not at all, shifted elsewhere, or marked deleted in place.
/// </summary>
public enum DeleteType
{
    None,
    Shift,
    Logic,
}

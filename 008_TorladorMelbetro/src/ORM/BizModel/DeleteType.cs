namespace Torlador.Melbetro.ORM.BizModel;

/// <summary>
/// How a record is removed: not at all, shifted elsewhere, or marked deleted in place.
/// </summary>
public enum DeleteType
{
    None,
    Shift,
    Logic,
    // the names the Developer plug-in (014) uses for the physical delete (Shift)
    Physical = Shift,
    Delete = Shift,
}

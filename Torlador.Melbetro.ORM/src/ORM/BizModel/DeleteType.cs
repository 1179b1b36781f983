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
    // the names the Admin plug-in (011) uses for the delete that marks the row (Logic)
    BooleanCheck = Logic,
    LogicDelete = Logic,
    逻辑删除 = Logic,
    // the name the Account plug-in (010) uses for the TableAttribute default (Shift)
    Default = Shift,
    // the name the ClientLogger plug-in (012) uses for the physical delete (Shift)
    物理删除 = Shift,
}

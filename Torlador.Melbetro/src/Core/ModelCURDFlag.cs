using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Bit flags: Create 1, Update 2, Read 4, Delete 8. The combinations are CR 5, CUR 7 and All
    /// 15, so test them with HasFlag or a bit mask, not equality.
    /// </summary>
    public enum ModelCURDFlag
    {
        None = 0,

        Create = 1 << 0,

        Update = 1 << 1,

        Read = 1 << 2,

        Delete = 1 << 3,

        CR = Create | Read,

        CUR = Create | Update | Read,

        All = Create | Update | Read | Delete,

        // the names the Developer (014) and ClientLogger (012) plug-ins use for a form's writes
        FormPage = Create | Update, Put = Create | Update
    }
}

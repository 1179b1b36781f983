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

        // the names the Developer plug-in (014) uses: reading (a list, a view), a form writes, pages do all
        NONE = None,
        Retrieve = Read,
        View = Read,
        ListPage = Read,
        FormPage = Create | Update,
        PageCURD = All,
        // the name the Account plug-in (010) uses for reading
        Query = Read,
        // the names the ClientLogger plug-in (012) uses: its logs are listed and read in detail; the browser puts them
        List = Read, 获取详情 = Read, Put = Create | Update
    }
}

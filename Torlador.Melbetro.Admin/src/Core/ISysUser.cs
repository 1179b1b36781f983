/*
 * Read-only id and key, with settable role, name and status.
 */
namespace Torlador.Melbetro.Admin.Core
{
    public interface ISysUser
    {
        long Id { get; }

        string Key { get; }

        long RoleId { get; set; }

        string RealName { get; set; }

        int Status { get; set; }
    }
}

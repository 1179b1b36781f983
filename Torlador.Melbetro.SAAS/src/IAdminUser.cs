/*
 * An admin user's id, key, role id, real name and numeric status.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IAdminUser
    {
        long Id { get; set; }
        string Key { get; set; }
        long RoleId { get; set; }
        string RealName { get; set; }
        int Status { get; set; }
    }
}

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// An admin user as read from the Admin SDK host (filled by CloneObject, property by property).
    /// </summary>
    public class AdminUserInfo : IAdminUser
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public long RoleId { get; set; }
        public string RealName { get; set; }
        public int Status { get; set; }
    }
}

/*
 * Describes an admin user through read-write properties: numeric Id and RoleId, a string Key, a
 * real name, and an integer Status code.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 管理员用户
    /// </summary>
    public interface IAdminUser
    {

        long Id { get; set; }

        string Key { get; set; }

        long RoleId { get; set; }

        string RealName { get; set; }

        int Status { get; set; }
    }
}

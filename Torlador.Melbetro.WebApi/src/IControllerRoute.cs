/*
 * Describes a controller route by name, template, order and description.
 */
namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 控制器路由设置
    /// </summary>
    public interface IControllerRoute
    {
        string Name { get; }

        string Template { get; }

        int Order { get; }

        string Description { get; }
    }
}

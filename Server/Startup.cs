using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.MiddleWares;
using Torlador.Melbetro.WebApi.Security;
using WebApplication = Torlador.Melbetro.WebApi.WebApplication;

namespace Server
{
    /// <summary>
    /// The startup class WebApplication.Run&lt;TStartup&gt; needs: MVC controllers with the layer's
    /// filters and each plug-in's controllers, then routing, the layer's middlewares and the
    /// controllers mapped.
    /// </summary>
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            var mvc = services.AddControllers(options => options.ConfigureFilters());
            foreach (var plugin in WebApplication.Instance.Plugins)
            {
                mvc.AddApplicationPart(Assembly.Load(plugin.AssemblyName));
            }
        }

        public void Configure(IApplicationBuilder app)
        {
            WebApplication.SetApplicationBuilder(app);
            // the middlewares read the endpoint, so routing comes first
            app.UseRouting();
            // in the order of SAAS UsingDefaultMiddleWares (023)
            app.UseRequestTiming();
            app.UseSystemSuspend();
            app.UseRequestCors(ServicesContainer.GetService<IRequestCorsCheckService>(null));
            app.UseRequestSourceIp(ServicesContainer.GetService<IRequestSourceIpCheckService>(null));
            app.UseUserSession(ServicesContainer.GetService<IUserSessionCheckService>(null));
            // the message server's WebSocket server, its HTTP end and the message client's callback
            app.UseWebSockets();
            app.UseWebSocketsMessageServerService();
            app.UseEndpoints(endpoints =>
            {
                endpoints.Map("message/{channel}/{messagetype}", context => context.HandleMessageInServerAsync(Program.MessageHttpServerId));
                endpoints.Map("notifymessage/{channel}/{messagetype}", context => context.HandleMessageInHostAsync());
            });
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}

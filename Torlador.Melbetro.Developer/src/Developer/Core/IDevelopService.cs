using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Obroren;

namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// 开发服务
    /// </summary>
    interface IDevelopService : IService
    {
        /// <summary>
        /// 从缓存中获取系统设置
        /// </summary>
        /// <param name="code">配置项代码（格式:c_melbetro_pvdata_ver）</param>
        /// <returns>读取的值</returns>
        string GetSystemSettingFromCache(string code);

        /// <summary>
        /// 获取路由表中的API描述
        /// </summary>
        /// <returns>API描述信息列表</returns>
        ApiDescription[] GetApiDescriptionsFromRouting();

        /// <summary>
        /// Reports whether the database is ready.
        /// </summary>
        bool CheckDBReady();
        /// <summary>
        /// 同步组件信息
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncMetaPlugins(long publishTime);

        /// <summary>
        /// 同步Controller
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncControllers(long publishTime);

        /// <summary>
        /// 同步Controller页面信息
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncControllerPages(long publishTime);

        /// <summary>
        /// 同步定时器数据
        /// </summary>
        /// <returns>成功同步的记录数</returns>
        int SyncControllerPageDataFromCache();

        /// <summary>
        /// 同步API信息
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncApiInfo(long publishTime);

        /// <summary>
        /// 同步类型架构
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncModelSchemas(long publishTime);

        /// <summary>
        /// 同步模型页面
        /// </summary>
        /// <param name="publishTime">同步时间戳</param>
        /// <returns>成功同步的记录数</returns>
        int SyncModelPages(long publishTime);

        /// <summary>
        /// 获取模型页面
        /// </summary>
        /// <param name="pageNO">页面编号</param>
        /// <returns>模型页面，不存在或不匹配返回null值</returns>
        Models.ModelPage GetModelPage(string pageNO);


        /// <summary>
        /// Updates the application setting from the given JSON.
        /// </summary>
        void UpdateAppSetting(JsonObject setting);

      
        /// <summary>
        /// Resolves the web app for a domain name; the preview controller dereferences the result
        /// without a null check.
        /// </summary>
        IObrorenWebApp GetWebApp(string domainName);
        /// <summary>
        /// Resolves the owner of a client app from its merchant key.
        /// </summary>
        IClientAppOwner GetClientAppOwner(string merchKey);
    }
}

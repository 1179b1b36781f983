/*
 * Defines a mail SDK service on SDKBaseService that adds no operations of its own; apart from the
 * default constructor, it only overrides LifeScope.
 */
using System.Text.Json;
using System.Net.Http;
using Melbetro=Torlador.Melbetro;
using MelbetroORM=Torlador.Melbetro.ORM;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 邮件SDK客户端服务
    /// </summary>
    public class MailSDKService : SDKBaseService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MailSDKService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // Returning Singleton has the framework keep a single instance for all callers, which
            // works here because the class holds no state.
            get
            {                //实现 Melbetro.Core.IService 接口时生效
                //指定服务的生命周期处理方式
                //Singleton:服务被创建后，对全局有效，内存保持服务实例，默认方式
                //RequestLifetime:服务从创建到Http请求完成，此作用域在http请求完成后释放
                return Melbetro.Core.ServiceLifeScope.Singleton;
            }
        }
        #endregion
    }
}

/*
 * Defines a workflow SDK service on SDKBaseService with no operations of its own; apart from the
 * default constructor, it only overrides LifeScope.
 */
using System.Text.Json;
using Melbetro=Torlador.Melbetro;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 工作流SDK服务
    /// </summary>
    public class WorkflowSDKService : SDKBaseService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public WorkflowSDKService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // Singleton has one instance serve all callers, which holds up here because the class
            // keeps no fields.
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

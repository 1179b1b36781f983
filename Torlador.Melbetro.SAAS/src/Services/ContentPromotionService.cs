using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.SAAS.Terminals;
using System;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 内容推广服务
    /// </summary>
    public class ContentPromotionService : BaseService, IContentPromotionService
    {
        /// <summary>
        /// 服务生命类型
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ContentPromotionService() : base(false)
        {
        }

        /// <summary>
        /// 预先创建分享信息
        /// </summary>
        /// <param name="terminal">请求用SaasOpenApi接口终端信息</param>
        /// <param name="title">分享的标题</param>
        /// <param name="description">分享的描述</param>
        /// <param name="dataType">需分享的实体类型</param>
        /// <param name="objectKey">需分享的数据实体Key，如：项目的Key，文章的Key</param>
        /// <param name="coverImage">分享出去后像微信中贴的封面图链接地址</param>
        /// <param name="downloadService">当从分享链接下载数据时使用的服务入口地址</param>
        /// <param name="kfUrl">被分享出去内容中的客服地址头图标链接地址</param>
        /// <param name="kfImage">被分享出去内容中的客服按钮头图标链接地址</param>
        /// <param name="readersMaxCount">阅读人数限制数，0不限制</param>
        /// <param name="expireAt">过期时间戳，0不限制</param>
        /// <returns></returns>
        public IShareSettings CreateContentShare(ISAASRequestTerminal terminal, string title, string description, Type dataType, string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "", int readersMaxCount = 0, long expireAt = 0)
        {
            // Every member of this service throws, so any caller reaching it gets
            // NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 预先创建分享信息
        /// </summary>
        /// <typeparam name="T">需分享的实体类型</typeparam>
        /// <param name="terminal">请求用SaasOpenApi接口终端信息</param>
        /// <param name="title">分享的标题</param>
        /// <param name="description">分享的描述</param>
        /// <param name="objectKey">需分享的数据实体Key，如：项目的Key，文章的Key</param>
        /// <param name="coverImage">分享出去后像微信中贴的封面图链接地址</param>
        /// <param name="downloadService">当从分享链接下载数据时使用的服务入口地址</param>
        /// <param name="kfUrl">被分享出去内容中的客服地址头图标链接地址</param>
        /// <param name="kfImage">被分享出去内容中的客服按钮头图标链接地址</param>
        /// <param name="readersMaxCount">阅读人数限制数，0不限制</param>
        /// <param name="expireAt">过期时间戳，0不限制</param>
        /// <returns></returns>
        public IShareSettings CreateContentShare<T>(ISAASRequestTerminal terminal, string title, string description, string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "", int readersMaxCount = 0, long expireAt = 0)
        {
            // Same as the non-generic overload; T takes the place of the dataType argument.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 创建活动邀请
        /// </summary>
        /// <param name="terminal">请求用SaasOpenApi接口终端信息</param>
        /// <param name="dataType">活动相关的参数配置实体类型，不是需要访问的实体类型，用来存储邀请相关的数据</param>
        /// <param name="objectKey">需访问的实体类型的Key，如：报名表的Key，答题表的Key，投票的题目Key等</param>
        /// <param name="coverImage">分享出去后像微信中贴的封面图链接地址</param>
        /// <param name="data">邀请相关的数据，对应实体table的日志字段(activity_data)</param>
        /// <param name="acceptEntry">受邀人接受邀请后访问数据的接口入口，第一个参数为要发布实体的Key，第二个参数为活动实体的Key</param>
        /// <param name="refuseEntry">受邀人拒绝邀请后的接口入口</param>
        /// <param name="expireAt">有效期时间戳，0表示无限期</param>
        /// <returns></returns>
        public IActivityInvitation CreateActivityInvitation(ISAASRequestTerminal terminal, Type dataType, string objectKey, string coverImage, JsonObject data, string acceptEntry, string refuseEntry, long expireAt)
        {
            // Per its parameters, expireAt of zero stands for no limit, but no value is checked
            // here because the method throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 创建活动邀请
        /// </summary>
        /// <typeparam name="T">活动相关的参数配置类型，不是需要访问的实体类型，用来存储邀请相关的数据</typeparam>
        /// <param name="terminal">请求用SaasOpenApi接口终端信息</param>
        /// <param name="objectKey">需访问的实体类型的Key，如：报名表的Key，答题表的Key，投票的题目Key等</param>
        /// <param name="coverImage">分享出去后像微信中贴的封面图链接地址</param>
        /// <param name="data">邀请相关的数据，对应实体table的日志字段(activity_data)</param>
        /// <param name="acceptEntry">受邀人接受邀请后访问数据的接口入口，第一个参数为要发布实体的Key，第二个参数为活动实体的Key</param>
        /// <param name="refuseEntry">受邀人拒绝邀请后的接口入口</param>
        /// <param name="expireAt">有效期时间戳，0表示无限期</param>
        /// <returns></returns>
        public IActivityInvitation CreateActivityInvitation<T>(ISAASRequestTerminal terminal, string objectKey, string coverImage, JsonObject data, string acceptEntry, string refuseEntry, long expireAt) where T : class, new()
        {
            // T must be a class with a parameterless constructor, yet the body throws before T is
            // used.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取监视信息
        /// </summary>
        /// <returns></returns>
        public override IMonitorInfo GetMonitorInfo()
        {
            // Monitoring through this service throws.
            throw new NotImplementedException();
        }
    }
}

using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Terminals;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 内容推广服务
    /// <para>
    /// 结合CMS专注与为内容而服务的能力对象提供推广的相关服务</para>
    /// </summary>
    public interface IContentPromotionService : IService
    {
        /// <summary>
        /// 创建内容的分享
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="dataType"></param>
        /// <param name="objectKey"></param>
        /// <param name="coverImage"></param>
        /// <param name="downloadService"></param>
        /// <param name="kfUrl"></param>
        /// <param name="kfImage"></param>
        /// <param name="readersMaxCount">最大的阅读数量，0不限制</param>
        /// <param name="expireAt">过期时间,0永久(Unix13时间戳)</param>
        /// <returns></returns>
        IShareSettings CreateContentShare(ISAASRequestTerminal terminal,
            string title, string description, Type dataType,
            string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "",
            int readersMaxCount = 0, Int64 expireAt = 0);

        /// <summary>
        /// 创建内容的分享
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="terminal"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="objectKey"></param>
        /// <param name="coverImage"></param>
        /// <param name="downloadService"></param>
        /// <param name="kfUrl"></param>
        /// <param name="kfImage"></param>
        /// <param name="readersMaxCount">最大的阅读数量，0不限制</param>
        /// <param name="expireAt">过期时间,0永久(Unix13时间戳)</param>
        /// <returns></returns>
        IShareSettings CreateContentShare<T>(ISAASRequestTerminal terminal, string title,
          string description, string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "",
          int readersMaxCount = 0, Int64 expireAt = 0);

        /// <summary>
        /// 创建活动邀请
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="dataType"></param>
        /// <param name="objectKey"></param>
        /// <param name="coverImage"></param>
        /// <param name="data"></param>
        /// <param name="acceptEntry"></param>
        /// <param name="refuseEntry"></param>
        /// <param name="expireAt"></param>
        /// <returns></returns>
        IActivityInvitation CreateActivityInvitation(ISAASRequestTerminal terminal,
            Type dataType, string objectKey, string coverImage, JsonObject data,
            string acceptEntry, string refuseEntry, Int64 expireAt);


        /// <summary>
        /// 创建活动邀请
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="terminal"></param>
        /// <param name="objectKey"></param>
        /// <param name="coverImage"></param>
        /// <param name="data"></param>
        /// <param name="acceptEntry"></param>
        /// <param name="refuseEntry"></param>
        /// <param name="expireAt"></param>
        /// <returns></returns>
        IActivityInvitation CreateActivityInvitation<T>(ISAASRequestTerminal terminal,
           string objectKey, string coverImage, JsonObject data, 
           string acceptEntry, string refuseEntry, Int64 expireAt) where T: class,new();
    }
}

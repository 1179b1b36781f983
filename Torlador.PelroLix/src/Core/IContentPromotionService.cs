/*
 * Service contract that builds share settings and activity invitations for a request terminal;
 * each method has a form taking the content type as a Type and a generic form taking it as T.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Terminals;
using System;

namespace Torlador.PelroLix.Core
{
    public interface IContentPromotionService : IService
    {
        IShareSettings CreateContentShare(ISAASRequestTerminal terminal, string title, string description, Type dataType, string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "", int readersMaxCount = 0, long expireAt = 0);

        /// <summary>
        /// Optional parameters default to empty strings and zero, so a caller may give only the
        /// required ones.
        /// </summary>
        IShareSettings CreateContentShare<T>(ISAASRequestTerminal terminal, string title, string description, string objectKey, string coverImage, string downloadService, string kfUrl = "", string kfImage = "", int readersMaxCount = 0, long expireAt = 0);

        IActivityInvitation CreateActivityInvitation(ISAASRequestTerminal terminal, Type dataType, string objectKey, string coverImage, JsonObject data, string acceptEntry, string refuseEntry, long expireAt);

        /// <summary>
        /// T must be a class with a public parameterless constructor, a constraint the share
        /// overload does not impose.
        /// </summary>
        IActivityInvitation CreateActivityInvitation<T>(ISAASRequestTerminal terminal, string objectKey, string coverImage, JsonObject data, string acceptEntry, string refuseEntry, long expireAt) where T : class, new();

    }
}

// Stand-in for ServiceStack.Redis.Generic.IRedisTypedClient<T>: a client for values of type T, kept as JSON,
// entities by their Id (at urn:TypeName:Id, the Ids in the set ids:TypeName) and items in lists.
using System;
using System.Collections.Generic;

namespace ServiceStack.Redis.Generic
{
    public interface IRedisTypedClient<T>
    {
        /// <summary>The lists of the database by name; Lists["name"] names one for the list calls below.</summary>
        IRedisLists<T> Lists { get; }

        /// <summary>Stores an entity under its urn key and adds its Id to the Ids of the type.</summary>
        void Store(T entity);

        void Store(T entity, TimeSpan expireIn);

        void Delete(T entity);

        T GetById(object id);

        /// <summary>Every stored entity of the type that has not expired.</summary>
        IList<T> GetAll();

        void SetValue(string key, T entity);

        void SetValue(string key, T entity, TimeSpan expireIn);

        /// <summary>Takes the first item out of the list (default when empty).</summary>
        T PopItemFromList(IRedisList<T> fromList);

        /// <summary>Takes the last item out of the list (default when empty).</summary>
        T RemoveEndFromList(IRedisList<T> fromList);

        /// <summary>Puts the item before the first one.</summary>
        void PrependItemToList(IRedisList<T> toList, T value);

        /// <summary>Puts the item after the last one.</summary>
        void PushItemToList(IRedisList<T> toList, T value);

        /// <summary>Takes the last item of one list and puts it first in the other, in one step (RPOPLPUSH).</summary>
        T PopAndPushItemBetweenLists(IRedisList<T> fromList, IRedisList<T> toList);
    }

    /// <summary>Stand-in for the lists of a typed client, by name.</summary>
    public interface IRedisLists<T>
    {
        IRedisList<T> this[string listId] { get; }
    }

    /// <summary>Stand-in for ServiceStack.Redis.Generic.IRedisList<T>: names a list of the database.</summary>
    public interface IRedisList<T>
    {
        string Id { get; }
    }
}

// Stand-in for ServiceStack.Redis.Generic.RedisTypedClient<T>: the work of IRedisTypedClient<T> done with
// StackExchange.Redis through the RedisClient that made it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StackExchange.Redis;

namespace ServiceStack.Redis.Generic
{
    internal class RedisTypedClient<T> : IRedisTypedClient<T>, IRedisLists<T>
    {
        private readonly RedisClient _client;

        internal RedisTypedClient(RedisClient client)
        {
            _client = client;
        }

        private IDatabase Database => _client.Database;

        private static string IdsKey => "ids:" + typeof(T).Name;

        private static string UrnKeyOfId(object id) => "urn:" + typeof(T).Name + ":" + id;

        /// <summary>The entity's public Id property (any case) makes its key.</summary>
        internal static string UrnKeyOf(T entity) => UrnKeyOfId(IdOf(entity));

        private static string IdOf(T entity)
        {
            var property = typeof(T).GetProperty("Id", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new NotSupportedException(typeof(T).FullName + " has no Id property to store it by");
            return Convert.ToString(property.GetValue(entity));
        }

        public IRedisLists<T> Lists => this;

        IRedisList<T> IRedisLists<T>.this[string listId] => new RedisList(listId);

        public void Store(T entity) => Store(entity, null);

        public void Store(T entity, TimeSpan expireIn) => Store(entity, (TimeSpan?)expireIn);

        private void Store(T entity, TimeSpan? expireIn)
        {
            Database.StringSet(UrnKeyOf(entity), JsonValue.Write(entity), expireIn);
            Database.SetAdd(IdsKey, IdOf(entity));
        }

        public void Delete(T entity)
        {
            Database.KeyDelete(UrnKeyOf(entity));
            Database.SetRemove(IdsKey, IdOf(entity));
        }

        public T GetById(object id) => JsonValue.Read<T>(Database.StringGet(UrnKeyOfId(id)));

        public IList<T> GetAll()
        {
            var keys = Database.SetMembers(IdsKey).Select(id => (RedisKey)UrnKeyOfId(id)).ToArray();
            if (keys.Length == 0)
            {
                return new List<T>();
            }
            return Database.StringGet(keys).Where(v => !v.IsNull).Select(v => JsonValue.Read<T>(v)).ToList();
        }

        public void SetValue(string key, T entity) => Database.StringSet(key, JsonValue.Write(entity));

        public void SetValue(string key, T entity, TimeSpan expireIn) => Database.StringSet(key, JsonValue.Write(entity), expireIn);

        public T PopItemFromList(IRedisList<T> fromList) => JsonValue.Read<T>(Database.ListLeftPop(fromList.Id));

        public T RemoveEndFromList(IRedisList<T> fromList) => JsonValue.Read<T>(Database.ListRightPop(fromList.Id));

        public void PrependItemToList(IRedisList<T> toList, T value) => Database.ListLeftPush(toList.Id, JsonValue.Write(value));

        public void PushItemToList(IRedisList<T> toList, T value) => Database.ListRightPush(toList.Id, JsonValue.Write(value));

        public T PopAndPushItemBetweenLists(IRedisList<T> fromList, IRedisList<T> toList)
            => JsonValue.Read<T>(Database.ListRightPopLeftPush(fromList.Id, toList.Id));

        private sealed class RedisList : IRedisList<T>
        {
            public RedisList(string id)
            {
                Id = id;
            }

            public string Id { get; }
        }
    }
}

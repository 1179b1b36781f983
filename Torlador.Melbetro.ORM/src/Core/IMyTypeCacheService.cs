/*
 * Registry of IMyType instances indexed both by GUID and by full name: Add supplies both keys at
 * once, lookups and Contains checks exist for each key, but a single entry can be removed only by
 * GUID.
 */
using System;
using System.Data;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
namespace Torlador.Melbetro.Core
{
    public interface IMyTypeCacheService : IService
    {
        void Add(string guid, string fullName, IMyType data);
        Type ProviderType { get; } 
        bool ContainsByGUID(string guid);
        bool ContainsByFullName(string fullName);
        IMyType GetByGUID(string guid);
        IMyType GetByFullName(string fullName);
        void RemoveByGUID(string guid);
        IMyType[] GetAll();
        void RemoveAll();
        DataTable GetAllDataView();
    }
}

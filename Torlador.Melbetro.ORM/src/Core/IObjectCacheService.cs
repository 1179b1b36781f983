/*
 * Cache contract for IOperation objects, typed per call through TData: entries expire at an
 * absolute DateTime or after a TimeSpan, are read back by string key, and can be removed singly,
 * per TData type, or all at once.
 */
using System;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Core
{
    public interface IObjectCacheService : IService
    {
        bool Contains<TData>(TData data) where TData : IOperation;
        void PutData<TData>(TData data, DateTime expireAt)where TData : IOperation;
        void PutData<TData>(TData data, TimeSpan timeSpan)where TData : IOperation;
        TData GetData<TData>(string key)where TData : IOperation;
        void Remove<TData>(TData data)where TData : IOperation;
        void Clear<TData>()where TData : IOperation;
        void ClearAll();
    }
}

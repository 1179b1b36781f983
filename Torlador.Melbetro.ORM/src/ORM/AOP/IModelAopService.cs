/*
 * Hook contract for one model: ModelType names the model it serves, and paired calls run around
 * each insert, update and delete, with only the before-calls returning a bool.
 */
using System;

using Torlador.Melbetro.Factory;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.AOP;

public interface IModelAopService : IFactoryInnerService
{
    Type ModelType { get; }

    bool OnInserting(IDataOwner owner, IOperation obj);

    void OnInserted(IDataOwner owner, IOperation obj);

    bool OnUpdating(IDataOwner owner, IOperation obj);

    void OnUpdated(IDataOwner owner, IOperation obj);

    bool OnDeleting(IDataOwner owner, IOperation obj);

    void OnDeleted(IDataOwner owner, IOperation obj);
}

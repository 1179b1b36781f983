/*
 * Contract for the service that holds per-model insert, update and delete hooks and serves
 * IModelAopService instances as a factory. Each operation takes two kinds of callback:
 * before-hooks ("-ing") return a bool, and after-hooks ("-ed") return nothing. Every callback
 * receives the acting IDataOwner and the affected IOperation. Callbacks are registered against a
 * model Type, and the matching Get methods return the registered callbacks for a Type as arrays.
 */
using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.AOP;

public interface IModelAopFactoryService : IServicesFactory<IModelAopService>, IService
{

    /// <summary>
    /// Returns an untyped object array.
    /// </summary>
    object[] GetAllAOPServicesInfo();

    void OnInsertingAction(Type type, Func<
        IDataOwner, IOperation, bool> action);

    void OnInsertedAction(Type type, Action<IDataOwner, IOperation> action);

    /// <summary>
    /// This generic form names the model through T instead of a Type argument, so the callback
    /// receives the model typed as T; T must implement IOperation and have a parameterless
    /// constructor.
    /// </summary>
    void OnInsertingAction<T>(Func<IDataOwner,  T, bool> action)
        where T : IOperation, new();
    void OnInsertedAction<T>(Action<IDataOwner,  T> action)
        where T : IOperation, new();
    Func<IDataOwner, IOperation, bool>[] GetInsertingActions(Type type);

    Action<IDataOwner, IOperation>[] GetInsertedActions(Type type);

    void OnUpdatingAction(Type type, Func<
       IDataOwner, IOperation, bool> action);

    void OnUpdatedAction(Type type, Action<IDataOwner, IOperation> action);

    void OnUpdatingAction<T>(Func<IDataOwner,  T, bool> action)
        where T : IOperation, new();
    void OnUpdatedAction<T>(Action<IDataOwner,  T> action)
        where T : IOperation, new();
    Func<IDataOwner, IOperation, bool>[] GetUpdatingActions(Type type);

    Action<IDataOwner, IOperation>[] GetUpdatedActions(Type type);

    void OnDeletingAction(Type type, Func<
       IDataOwner, IOperation, bool> action);

    void OnDeletedAction(Type type, Action<IDataOwner, IOperation> action);

    void OnDeletingAction<T>(Func<IDataOwner,  T, bool> action)
        where T : IOperation, new();
    void OnDeletedAction<T>(Action<IDataOwner,  T> action)
        where T : IOperation, new();

    Func<IDataOwner, IOperation, bool>[] GetDeletingActions(Type type);

    Action<IDataOwner, IOperation>[] GetDeletedActions(Type type);
}

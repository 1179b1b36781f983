/*
 * Keeps per-model hook lists that run before and after insert, update and delete. AddInnerServices
 * takes each IModelAopService and adds its six hook methods, one to each of six dictionaries.
 * Every dictionary is keyed by the string form of the model type's TypeGuid and holds a queue of
 * delegates. Hooks named with "-ing" return a bool, while hooks named with "-ed" return nothing.
 * The Get methods return a snapshot array for one model type, and the generic On overloads wrap a
 * typed delegate in a cast so it fits the untyped queue.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.AOP;

public class ModelAopFactoryService : ServicesFactoryBase<IModelAopService>, IModelAopFactoryService
{
    /// <summary>
    /// Pre-operation hooks: each Func receives the owner and the model object and returns a bool.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>> _insertingAop = new ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>>();
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>> _updatingAop = new ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>>();
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>> _deletingAop = new ConcurrentDictionary<string, ConcurrentQueue<Func<IDataOwner, IOperation, bool>>>();

    /// <summary>
    /// Post-operation hooks, which return no value.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>> _insertedAop = new ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>>();
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>> _updatedAop = new ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>>();
    private readonly ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>> _deletedAop = new ConcurrentDictionary<string, ConcurrentQueue<Action<IDataOwner, IOperation>>>();

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    public ModelAopFactoryService() : base(false)
    {
    }

    /// <summary>
    /// All six hook methods of every service are queued, even ones a subclass never overrides,
    /// which for ModelAopService means the default true or no-op. Passing the same service twice
    /// queues its hooks twice, because the queues accept duplicates.
    /// </summary>
    public override void AddInnerServices(params IModelAopService[] services)
    {
        foreach (var service in services)
        {
            OnInsertingAction(service.ModelType, service.OnInserting);
            OnInsertedAction(service.ModelType, service.OnInserted);

            OnUpdatingAction(service.ModelType, service.OnUpdating);
            OnUpdatedAction(service.ModelType, service.OnUpdated);

            OnDeletingAction(service.ModelType, service.OnDeleting);
            OnDeletedAction(service.ModelType, service.OnDeleted);
        }

        // The base call runs after the hooks are queued, so the service is recorded as an inner
        // service too, and GetAllAOPServicesInfo reads from that list.
        base.AddInnerServices(services);
    }
    public object[] GetAllAOPServicesInfo()
    {
        // Each entry is an anonymous object pairing the model's full type name with the service's
        // full type name, for display.
        return GetAllInnerServices().Select(p => new { Model = p.ModelType.FullName, Service = p.GetType().FullName }).ToArray();
    }

    #region Get
    public Func<IDataOwner, IOperation, bool>[] GetInsertingActions(Type type)
    {
        // The lookup key must be built the same way as in the On methods, TypeGuid().ToString(); a
        // type with no hooks leaves item null.
        _insertingAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        // ToArray copies the queue, so hooks added later do not change an array a caller is
        // already looping over. A type with no entry gets an empty array rather than null.
        return item?.ToArray() ?? new Func<IDataOwner, IOperation, bool>[] { };
    }
    public Action<IDataOwner, IOperation>[] GetInsertedActions(Type type)
    {
        _insertedAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        return item?.ToArray() ?? new Action<IDataOwner, IOperation>[] { };
    }
    public Func<IDataOwner, IOperation, bool>[] GetUpdatingActions(Type type)
    {
        _updatingAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        return item?.ToArray() ?? new Func<IDataOwner, IOperation, bool>[] { };
    }
    public Action<IDataOwner, IOperation>[] GetUpdatedActions(Type type)
    {
        _updatedAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        return item?.ToArray() ?? new Action<IDataOwner, IOperation>[] { };
    }
    public Func<IDataOwner, IOperation, bool>[] GetDeletingActions(Type type)
    {
        _deletingAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        return item?.ToArray() ?? new Func<IDataOwner, IOperation, bool>[] { };
    }
    public Action<IDataOwner, IOperation>[] GetDeletedActions(Type type)
    {
        _deletedAop.TryGetValue(type.TypeGuid().ToString(), out var item);
        return item?.ToArray() ?? new Action<IDataOwner, IOperation>[] { };
    }
    #endregion

    #region OnAction
    public void OnDeletingAction(Type type, Func<IDataOwner, IOperation, bool> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Func<IDataOwner, IOperation, bool>> funcQueue;
        // The first hook for a type creates its queue, and later hooks reuse it, so there is one
        // queue per model key.
        if (_deletingAop.ContainsKey(key))
        {
            _deletingAop.TryGetValue(key, out funcQueue);
        }
        else
        {
            funcQueue = new ConcurrentQueue<Func<IDataOwner, IOperation, bool>>();
            _deletingAop.TryAdd(key, funcQueue);
        }
        // Enqueue appends, so a Get call returns hooks in the order they were added.
        funcQueue.Enqueue(action);
    }
    public void OnDeletingAction<T>(Func<IDataOwner, T, bool> action) where T : IOperation, new()
    {
        // The wrapper casts the IOperation back to T when the hook runs. An object of another type
        // reaches the cast only then and throws InvalidCastException.
        OnDeletingAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    public void OnDeletedAction(Type type, Action<IDataOwner, IOperation> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Action<IDataOwner, IOperation>> actionQueue;
        if (_deletedAop.ContainsKey(key))
        {
            _deletedAop.TryGetValue(key, out actionQueue);
        }
        else
        {
            actionQueue = new ConcurrentQueue<Action<IDataOwner, IOperation>>();
            _deletedAop.TryAdd(key, actionQueue);
        }
        actionQueue.Enqueue(action);
    }
    public void OnDeletedAction<T>(Action<IDataOwner, T> action) where T : IOperation, new()
    {
        // Same wrapping as OnDeletingAction<T>, without a return value.
        OnDeletedAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    public void OnInsertingAction(Type type, Func<IDataOwner, IOperation, bool> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Func<IDataOwner, IOperation, bool>> funcQueue;
        if (_insertingAop.ContainsKey(key))
        {
            _insertingAop.TryGetValue(key, out funcQueue);
        }
        else
        {
            funcQueue = new ConcurrentQueue<Func<IDataOwner, IOperation, bool>>();
            _insertingAop.TryAdd(key, funcQueue);
        }
        funcQueue.Enqueue(action);
    }
    public void OnInsertingAction<T>(Func<IDataOwner, T, bool> action) where T : IOperation, new()
    {
        // Typed form: a Func<IDataOwner, T, bool> is wrapped so that it fits the IOperation-based
        // queue keyed by typeof(T).
        OnInsertingAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    public void OnInsertedAction(Type type, Action<IDataOwner, IOperation> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Action<IDataOwner, IOperation>> actionQueue;
        if (_insertedAop.ContainsKey(key))
        {
            _insertedAop.TryGetValue(key, out actionQueue);
        }
        else
        {
            actionQueue = new ConcurrentQueue<Action<IDataOwner, IOperation>>();
            _insertedAop.TryAdd(key, actionQueue);
        }
        actionQueue.Enqueue(action);
    }
    public void OnInsertedAction<T>(Action<IDataOwner, T> action) where T : IOperation, new()
    {
        OnInsertedAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    public void OnUpdatingAction(Type type, Func<IDataOwner, IOperation, bool> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Func<IDataOwner, IOperation, bool>> funcQueue;
        if (_updatingAop.ContainsKey(key))
        {
            _updatingAop.TryGetValue(key, out funcQueue);
        }
        else
        {
            funcQueue = new ConcurrentQueue<Func<IDataOwner, IOperation, bool>>();
            _updatingAop.TryAdd(key, funcQueue);
        }
        funcQueue.Enqueue(action);
    }
    public void OnUpdatingAction<T>(Func<IDataOwner, T, bool> action) where T : IOperation, new()
    {
        // Same cast wrapper, stored in the updating queue for typeof(T).
        OnUpdatingAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    public void OnUpdatedAction(Type type, Action<IDataOwner, IOperation> action)
    {
        var key = type.TypeGuid().ToString();
        ConcurrentQueue<Action<IDataOwner, IOperation>> actionQueue;
        if (_updatedAop.ContainsKey(key))
        {
            _updatedAop.TryGetValue(key, out actionQueue);
        }
        else
        {
            actionQueue = new ConcurrentQueue<Action<IDataOwner, IOperation>>();
            _updatedAop.TryAdd(key, actionQueue);
        }
        actionQueue.Enqueue(action);
    }
    public void OnUpdatedAction<T>(Action<IDataOwner, T> action) where T : IOperation, new()
    {
        // Same cast wrapper, stored in the updated queue for typeof(T).
        OnUpdatedAction(typeof(T), (owner, obj) => action(owner, (T)obj));
    }
    #endregion

    /// <summary>
    /// MaxOnce is the starting value, and the setter lets it be replaced.
    /// </summary>
    public override ServiceExecutePolicy ExecutePolicy { get; set; } = ServiceExecutePolicy.MaxOnce;
}

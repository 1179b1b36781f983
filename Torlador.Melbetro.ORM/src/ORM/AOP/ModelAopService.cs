/*
 * Base class for a hook service tied to one model type T, whose ModelType is fixed to typeof(T).
 * The virtual hooks allow by default and do nothing: OnInserting, OnUpdating and OnDeleting return
 * true, and the "-ed" methods are empty. The explicit IModelAopService members cast the IOperation
 * argument to T and forward to these virtuals. When the factory queues the interface methods, a
 * subclass override is the code that runs.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.AOP;

public abstract class ModelAopService<T> : BizBaseService, IModelAopService, IFactoryInnerService where T : IOperation, new()
{
    /// <summary>
    /// The key comes from the runtime subclass's type, not from T, so two services for the same
    /// model get different keys.
    /// </summary>
    public virtual string Key => GetType().TypeGuid().ToString();
    public Type ModelType { get; private set; } = typeof(T);
   
    public bool IsEnable { get; set; } = true;

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public ModelAopService() : base(false)
    {
        // Every instance starts with Priority set to 100.
        this.Priority = 100;
    }
    protected T SaveObject(IDataOwner owner, T obj)
    {
        // Saves through the inherited generic SaveObject, always passing false as its third
        // argument.
        return SaveObject<T>(owner, obj, false);
    }
    public virtual bool OnInserting(IDataOwner owner, T obj)
    {
        return true;
    }
    public virtual void OnInserted(IDataOwner owner, T obj)
    {
    }
    public virtual bool OnUpdating(IDataOwner owner, T obj)
    {
        return true;
    }
    public virtual void OnUpdated(IDataOwner owner, T obj)
    {
    }
    public virtual bool OnDeleting(IDataOwner owner, T obj)
    {
        return true;
    }
    public virtual void OnDeleted(IDataOwner owner, T obj)
    {
    }

    /// <summary>
    /// An object that is not a T throws InvalidCastException here, before the override runs.
    /// </summary>
    bool IModelAopService.OnInserting(IDataOwner owner, IOperation obj)
    {
        return OnInserting(owner, (T)obj);
    }
    void IModelAopService.OnInserted(IDataOwner owner, IOperation obj)
    {
        OnInserted(owner, (T)obj);
    }

    bool IModelAopService.OnUpdating(IDataOwner owner, IOperation obj)
    {
        return OnUpdating(owner, (T)obj);
    }
    void IModelAopService.OnUpdated(IDataOwner owner, IOperation obj)
    {
        OnUpdated(owner, (T)obj);
    }

    bool IModelAopService.OnDeleting(IDataOwner owner, IOperation obj)
    {
        return OnDeleting(owner, (T)obj);
    }
    void IModelAopService.OnDeleted(IDataOwner owner, IOperation obj)
    {
        OnDeleted(owner, (T)obj);
    }
}

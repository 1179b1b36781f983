/*
 * Three shapes for passing a major object with its sub-objects: ICompositionObjects exposes types
 * and values as arrays, IMajorSubObject<T1,T2> fixes both types when declared, and
 * IMajorSubObjects picks them per call. AddSubs takes params, so any number of subs can be passed.
 */
namespace Torlador.Melbetro.Relations;

/// <summary>
/// 主从对应关系的多个实例，用以临时性的传递数据
/// </summary>
public interface ICompositionObjects
{
    Type MajorType { get; }
    Core.IObject Major { get; }
    Type[] Types { get; }
    Core.IObject[] Values { get; }
}
/// <summary>
/// 主从对应关系的一个对象
/// </summary>
/// <typeparam name="T1"></typeparam>
/// <typeparam name="T2"></typeparam>
public interface IMajorSubObject<T1, T2>
    where T1 : class, Core.IObject
    where T2 : class, Core.IObject
{
    Type MajorType { get; }
    Type SubType { get; }
    T1 GetMajor();
    T2[] GetSubList();
    void AddSubs(params T2[] list);
    void ClearSubs();
}
/// <summary>
/// 主从对应关系的一个对象
/// </summary>
public interface IMajorSubObjects
{
    Type MajorType { get; }
    Type SubType { get; }
    T1 GetMajor<T1>() where T1 : class, Core.IObject;
    T2[] GetSubList<T2>() where T2 : class, Core.IObject;
    void AddSubs<T2>(params T2[] list) where T2 : class, Core.IObject;
    void ClearSubs();
}

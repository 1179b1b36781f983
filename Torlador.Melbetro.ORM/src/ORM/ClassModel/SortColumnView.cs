using System;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM.ClassModel;

/// <summary>
/// 列表排序的设置
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class SortColumnView : System.Attribute
{
    /// <summary>
    ///字段名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///排序方式
    /// </summary>
    public SortType Direction { get; set; }

    /// <summary>
    ///排序方式
    /// </summary>
    /// <param name="name">字段名</param>
    /// <param name="direction">排序方式</param>
    public SortColumnView(string name, SortType direction= SortType.ASC)
    {
        // AllowMultiple lets a class declare several sort fields. Inherited is false, so derived
        // classes do not pick up this sort order.
        Name = name;
        // Sorts ascending when no direction is given.
        Direction = direction;
    }
}

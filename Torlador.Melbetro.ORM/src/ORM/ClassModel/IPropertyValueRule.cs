/*
 * Value rule bound to a reflected property, also carrying how spaces are trimmed.
 */
using System.Reflection;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.ClassModel;

public interface IPropertyValueRule : IValueRule
{
    PropertyInfo Owner { get; }

    SpaceTrimType TrimType { get; set; }
}

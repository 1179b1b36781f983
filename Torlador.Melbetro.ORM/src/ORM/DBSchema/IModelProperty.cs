/*
 * Table field backed by a model property: its name, view flags and value type. It also supplies a
 * CustomAttributeBuilder, the Reflection.Emit form of an attribute placed on a generated member.
 */
using System;
using System.Reflection.Emit;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IModelProperty : ITableField
{
    string PropertyName { get; }

    ViewFlag PropertyFlag { get; }

    Type ValueType { get; }

    CustomAttributeBuilder GetDataTypeAttributeBuilder();
}

/*
 * View built by joining, with its join type and left-hand model type.
 */
using System;

using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IJoinView : IView
{
    JoinType JoinType { get; }

    Type LeftModel { get; }
}

/*
 * Owner that checks whether it may perform the given CURD flags on a model type.
 */
using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.ORM.Core;

public interface IDataOwner : IOwner
{
    bool Check(Type modelType, ModelCURDFlag CURDFlag);
}

/*
 * Table backed by a model, with model and base-class names and a system marker.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IModel : ITable
{
    bool IsSystem { get; }

    string? ModelName { get; set; }

    string? BaseClass { get; set; }
}

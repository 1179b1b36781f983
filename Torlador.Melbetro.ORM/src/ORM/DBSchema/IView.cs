/*
 * Table that is a view, tagged with its view type.
 */
using System.Data.Common;
using System.Linq.Expressions;

using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface IView : ITable
{
    ViewType ViewType { get; }
}

/*
 * Declares the workflow storage service. It exposes a database session and creates tables, either
 * for the workflow models or for one WfModelBase type, recreating existing tables by default.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Workflow.Model;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfDataStorage : IService
    {
        IDBSession DBSession { get; }       
        void InitialTable(TableExistOperationType drop = TableExistOperationType.Recreate);
        void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Recreate) where T : WfModelBase, new();
    }
}

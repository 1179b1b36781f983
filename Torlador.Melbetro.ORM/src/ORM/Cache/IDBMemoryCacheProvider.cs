/*
 * Cache provider over ICacheObject that can also create its tables and views for a named channel;
 * if a table already exists, the default handling is AlterAndDropColumn.
 */
using System.Threading.Tasks;

using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Provider;

namespace Torlador.Melbetro.ORM.Cache;

public interface IDBMemoryCacheProvider 
    : ICacheProvider<ICacheObject>, IService
{
    Task InitialTableAndViewAsync(string channelName
        ,TableExistOperationType operationType= TableExistOperationType.AlterAndDropColumn);
}

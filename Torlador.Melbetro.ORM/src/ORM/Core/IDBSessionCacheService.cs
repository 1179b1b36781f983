using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.Core;

/// <summary>
/// Row cache a DBSession looks up for GetObject when it is registered; without one, GetObject
/// reads the database.
/// </summary>
public interface IDBSessionCacheService : IService
{
}

/*
 * Database engines; Unknown is -1, so zero maps to Sqlite.
 */
namespace Torlador.Melbetro.Core
{
    public enum DatabaseType
    {
        Unknown = -1,
        Sqlite = 0,
        SqliteMemory = 1,
        MSSqlServer = 2,
        Access = 3,
        VFP = 4,
        MySql = 5
    }
}

/*
 * Lists four levels in declared order: None, UpdateInExists, InsertInNotExists and All.
 */
namespace Torlador.Melbetro.ORM
{ 
    public enum SqlLevelTypes
    {
        None, UpdateInExists, InsertInNotExists, All
    }
}

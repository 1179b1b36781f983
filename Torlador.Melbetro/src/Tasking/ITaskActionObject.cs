/*
 * Declares the object type passed to the watcher service's WatchAsync, identified by a string Key.
 */
namespace Torlador.Melbetro.Tasking;

public interface ITaskActionObject
{
    string Key { get; }
}

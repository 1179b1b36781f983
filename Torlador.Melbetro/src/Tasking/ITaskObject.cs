/*
 * Adds a settable TaskKey string to the executor's type, key, name and image.
 */
namespace Torlador.Melbetro.Tasking;

public interface ITaskObject : ITaskExecutor
{
    string TaskKey { get; set; }
}

/*
 * Describes a prize by name, type full name and integer count.
 */
namespace Torlador.Melbetro.Tasking;

public interface ITaskPrize
{
    string Name { get; }
    string PrizeTypeFullName { get; }
    int Count { get; }
}

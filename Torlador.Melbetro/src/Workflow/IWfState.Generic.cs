namespace Torlador.Melbetro.Workflow;

/// <summary>
/// Typed view of a state where Value is a struct, hiding the object Value of IWfState.
/// </summary>
public interface IWfState<T> : IWfState where T : struct
{ 
	/// <summary>
	/// 原始值
	/// </summary>
	new T Value { get; }
}

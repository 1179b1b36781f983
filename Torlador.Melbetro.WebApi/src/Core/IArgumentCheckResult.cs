/*
 * Extends the value rule check result with a count of errors.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
	public interface IArgumentCheckResult : IValueRuleCheckResult
	{
		int ErrorCount { get; }
	}
}

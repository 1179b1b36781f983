/*
 * Extends IValueRule with argument metadata (declared flag, value source, default, names, filter
 * level, value type and target type name) and a Validate method returning an ArgumentCheckResult.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
	public interface IArgumentRule : IValueRule
    {
        bool HasDeclared { get; set; }

        string ValueFrom { get; set; } 

        object DefaultValue { get; set; }
        
        string ArgumentName { get; set; }
        
        string ArgumentNameCN { get; set; }
        ValueFilterLevel Filter { get; set; }
        Torlador.Melbetro.Core.ValueType ValueType { get; }
        string TargetTypeName { get; }
		ArgumentCheckResult Validate(object value);
	}
}

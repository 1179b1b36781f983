using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// ViewFlag controlling how the property is shown; it starts as Default before the constructor
    /// overrides it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyViewAttribute : PropertyBaseAttribute
    {
        public ViewFlag Flag { get; set; } = ViewFlag.Default;

        public PropertyViewAttribute(ViewFlag flag)
        {
            Flag = flag;
        }
    }
}

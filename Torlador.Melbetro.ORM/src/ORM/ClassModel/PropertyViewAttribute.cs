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

        // [PropertyView(Flag = ...)] of the Account plug-in (010)
        public PropertyViewAttribute()
        {
        }

        public PropertyViewAttribute(ViewFlag flag)
        {
            Flag = flag;
        }

        /// <summary>
        /// The view the flag is given for, as the Admin (011) and Logger (016) models name it ("default")
        /// </summary>
        public string ViewName { get; set; } = "default";

        public PropertyViewAttribute(ViewFlag flag, string viewName) : this(flag)
        {
            ViewName = viewName;
        }
    }
}

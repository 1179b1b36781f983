/*
 * Marks a property with a display format string, which is fixed once the attribute is constructed;
 * a property can carry at most one.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DisplayMemberAttribute : PropertyBaseAttribute
    {
        public string DisplayFormatString { get; private set; }

        public DisplayMemberAttribute(string displayFormatString) {
            DisplayFormatString = displayFormatString;
        }
    }
}

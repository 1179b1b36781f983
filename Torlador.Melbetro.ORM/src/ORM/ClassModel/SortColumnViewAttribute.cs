/*
 * Repeatable class attribute, not inherited by subclasses, that names a column and a direction for
 * sorting a model's list. The direction is ascending unless given.
 */
using Torlador.Melbetro.DBServices;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class SortColumnViewAttribute : Attribute
    {
        public string Name { get; set; }
        public SortType Direction { get; set; }

        public SortColumnViewAttribute(string name, SortType direction = SortType.ASC)
        {
            Name = name;
            Direction = direction;
        }
    }

}

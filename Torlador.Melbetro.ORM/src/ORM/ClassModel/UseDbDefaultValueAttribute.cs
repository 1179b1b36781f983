/*
 * Property attribute carrying one flag, true unless false is passed, and fixed once constructed.
 */
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.ClassModel
{
    public class UseDbDefaultValueAttribute : PropertyBaseAttribute
    {
        public bool Enable { get; private set; }
        public UseDbDefaultValueAttribute(bool enable = true)
        {
            Enable = enable;
        }
    }


}

/*
 * Carries the data of a property-changed event: the PropertyInfo of the changed property and its
 * new value. Both are fixed by the constructor, because the property setters are private.
 */
using System;
using System.Reflection;

namespace Torlador.Melbetro.ORM.BizModel
{
    public class AfterPropertyValueChangedEventArgs : EventArgs
    {
        private PropertyInfo _property;

        public PropertyInfo Property
        {
            get { return _property; }
            private set { _property = value; }
        }

        private object _value;

        public object Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public AfterPropertyValueChangedEventArgs(PropertyInfo property, object value)
        {
            this.Property = property;
            this.Value = value;
        }
    }
}

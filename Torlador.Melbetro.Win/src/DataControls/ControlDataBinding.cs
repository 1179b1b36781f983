using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    /// <summary>
    /// Binds a property of an input control to a property of the current object, as
    /// System.Windows.Forms.Binding does: ReadValue shows the object's value in the control,
    /// WriteValue puts the control's value back on the object.
    /// </summary>
    public class ControlDataBinding
    {
        private readonly PropertyInfo _controlProperty;
        private readonly PropertyInfo _dataProperty;

        public Control Control { get; private set; }
        /// <summary>
        /// The object bound now (set by BindingData).
        /// </summary>
        public object DataSource { get; private set; }

        public ControlDataBinding(Control control, string propertyName, Type objectType, string dataMember)
        {
            Control = control;
            // the most derived property of that name (EnumTypeEditControl hides TextBox.Text)
            for (var t = control.GetType(); _controlProperty == null && t != null; t = t.BaseType)
                _controlProperty = t.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            _dataProperty = objectType.GetProperty(dataMember);
        }

        /// <summary>
        /// Binds the control to obj and shows its value.
        /// </summary>
        public void BindingData(object obj)
        {
            DataSource = obj;
            ReadValue();
        }

        public void ReadValue()
        {
            if (DataSource == null)
                return;
            _controlProperty.SetValue(Control, ConvertTo(_dataProperty.GetValue(DataSource, null), _controlProperty.PropertyType), null);
        }

        public void WriteValue()
        {
            if (DataSource == null || !_dataProperty.CanWrite)
                return;
            _dataProperty.SetValue(DataSource, ConvertTo(_controlProperty.GetValue(Control, null), _dataProperty.PropertyType), null);
        }

        /// <summary>
        /// An enum goes to text as its number (the flag editor reads numbers); text comes back
        /// through the type's converter; an empty text gives the type's default value.
        /// </summary>
        private static object ConvertTo(object value, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || (value is string && (string)value == "" && t != typeof(string)))
                return t == type && t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value))
                return value;
            if (t == typeof(string))
                return value is Enum ? Convert.ToInt64(value).ToString() : Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is string)
                return TypeDescriptor.GetConverter(t).ConvertFromString(null, CultureInfo.CurrentCulture, (string)value);
            if (t.IsEnum)
                return Enum.ToObject(t, value);
            return Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
        }
    }
}

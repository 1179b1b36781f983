using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{
    /// <summary>
    /// The lists behind the controls' drop-downs: an enum's items, and the objects of a foreign
    /// key's model type, which the program hands over with SetDataSource (GetDataSourceDelegate).
    /// Each container asks for a model's objects once and shares them among its controls.
    /// </summary>
    public class ControlDataSourceContainer
    {
        private static readonly Dictionary<Type, GetDataSourceDelegate> _getters = new Dictionary<Type, GetDataSourceDelegate>();
        private readonly Dictionary<Type, IList> _dataSources = new Dictionary<Type, IList>();

        /// <summary>
        /// Where the objects of a model type come from, for the drop-downs of foreign keys to it.
        /// </summary>
        public static void SetDataSource(Type modelType, GetDataSourceDelegate getDataSource)
        {
            lock (_getters)
                _getters[modelType] = getDataSource;
        }

        /// <summary>
        /// Fills a foreign key's drop-down with the objects of modelType: the value is the
        /// valueMember property, the text the displayMember property. Stays empty while the
        /// program has given no source for the type.
        /// </summary>
        public void BindingDataSource(ComboBox ctr, Type modelType, string valueMember, string displayMember)
        {
            IList list;
            if (!_dataSources.TryGetValue(modelType, out list))
            {
                GetDataSourceDelegate getter;
                lock (_getters)
                    _getters.TryGetValue(modelType, out getter);
                list = getter == null ? null : getter();
                _dataSources[modelType] = list;
            }
            if (list == null)
                return;
            ctr.DisplayMember = displayMember;
            ctr.ValueMember = valueMember;
            ctr.DataSource = list;
        }

        /// <summary>
        /// An enum's items: the value is the enum value itself, the text the item's text (its name
        /// where the enum gives it no text).
        /// </summary>
        public void BindingDataSource(Type enumType, ComboBox ctr)
        {
            ctr.DisplayMember = "Value";
            ctr.ValueMember = "Key";
            ctr.DataSource = GetEnumItems(enumType);
        }

        public void BindingDataSource(Type enumType, DataGridViewComboBoxColumn col)
        {
            col.DisplayMember = "Value";
            col.ValueMember = "Key";
            col.DataSource = GetEnumItems(enumType);
        }

        private static List<KeyValuePair<object, string>> GetEnumItems(Type enumType)
        {
            return (MyType.GetEnumItems(enumType) ?? new EnumTypeItem[0])
                .Select(i => new KeyValuePair<object, string>(Enum.ToObject(enumType, i.Value), string.IsNullOrEmpty(i.Text) ? i.Code : i.Text))
                .ToList();
        }
    }
}

/*
 * A data grid bound to a BindingList of a runtime object type, with columns generated from that
 * type's list-visible properties. Each property with an ITableField attribute gets a column
 * captioned from the attribute. Bit-flag enums get the check-box popup column and other enums a
 * combo box bound through ControlDataSourceContainer. Booleans get a check box and everything else
 * a text box. SetDataSource refills the bound list, and the list and current-object readers return
 * the rows' bound items. A row-header double-click opens FormDataView on that row's object, and a
 * typed subclass fixes the type as T.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Win.DataControls
{
    public class ObjectDataGridView : DataGridView,IDataControl
    {
        /// <summary>
        /// Created once in the constructor and kept as DataSource, so SetDataSource changes only
        /// its contents and the columns stay as generated.
        /// </summary>
        private IBindingList _dataSource;
        private ControlDataSourceContainer _dsContainer = new ControlDataSourceContainer();
        /// <summary>
        /// When true, users cannot add or delete rows, though cell editing remains on.
        /// </summary>
        private Boolean _view;

        private Type _type;
        /// <summary>
        /// 表结构类型
        /// </summary>
        public Type ObjectType { get { return _type; } }

        protected ObjectDataGridView()
        {
            ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }
         
        public ObjectDataGridView(Type t) : this(t,false)
        {
        }
        public ObjectDataGridView(Type t,Boolean view) : this()
        {
            _type = t;
            _view = view;
            BorderStyle = BorderStyle.FixedSingle;
            // Turned off so that only the generated columns appear, not one for each public
            // property of the bound items.
            AutoGenerateColumns = false;
            GenerateColumns(_type);
            if (_view)
            {
                AllowUserToAddRows = false;
                AllowUserToDeleteRows = false;
            }
            // For example, type A gives BindingList<A>, whose Add accepts only A items.
            _dataSource = (Activator.CreateInstance(typeof(BindingList<>).MakeGenericType(new Type[] { _type }))) as IBindingList;
             
            DataSource = _dataSource;
        }

        private void GenerateColumns(Type t)
        {
            DataGridViewColumn col=null;
            Object[] objs = null;
            ITableField table = null;

            String text = "";
            // Only properties flagged VisbileOnList are considered for columns.
            PropertyInfo[] properties = MyType.GetType(t, false).GetProperties(ViewFlag.VisbileOnList);
            Columns.Clear();
            foreach (PropertyInfo item in properties)
            {
                Int32 vis = 1;
                text = item.Name;
                table = null;
                objs = item.GetCustomAttributes(typeof(ITableField), true);
                if (objs.Length > 0)
                {
                    table = objs[0] as ITableField;
                    // The attribute's Caption replaces the property name as the header text.
                    text = table.Caption;
                }

                // Properties without an ITableField attribute get no column, even when they are
                // visible on list.
                if (vis != 0 && table != null)
                {
                    if (item.PropertyType.IsEnum)
                    {
                        // A BitEnumAttribute on the enum type itself selects the flag popup column
                        // instead of a combo box.
                        if (item.PropertyType.GetCustomAttributes(typeof(BitEnumAttribute),false).Length>0)
                        {
                            col = new DataGridViewEnumTypeColumn(item.PropertyType);
                        }
                        else
                        {
                            col = new DataGridViewComboBoxColumn();
                            _dsContainer.BindingDataSource(item.PropertyType, col as DataGridViewComboBoxColumn);
                        }

                    }
                    else  if(item.PropertyType== typeof(Boolean))
                    {
                        col = new DataGridViewCheckBoxColumn();
                    }
                    else
                    {
                        col = new DataGridViewTextBoxColumn();
                    }
                    // DataPropertyName binds the column to the property of the same name, and Name
                    // adds a col_ prefix.
                    col.Name = "col_" + item.Name;
                    col.HeaderText = text;
                    col.DataPropertyName = item.Name;
                    Columns.Add(col);

                }
            }
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // In edit mode the error is shown in a message box titled with the cell's value type;
            // otherwise it becomes the cell's error text. Passing false to the base keeps the
            // default error dialog from appearing.
            if (Rows[e.RowIndex].Cells[e.ColumnIndex].IsInEditMode)
            {
                MessageBox.Show(e.Exception.Message, Rows[e.RowIndex].Cells[e.ColumnIndex].ValueType.ToString() + "-值无效", MessageBoxButtons.OK);
            }
            else
            {
                Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "无效值";
            }
            base.OnDataError(false, e);
        }

        protected override void OnRowHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnRowHeaderMouseDoubleClick(e);
            // Opens a modal FormDataView for the row's bound object; the placeholder new row has
            // none, so null is passed for it.
            FormDataView f = new FormDataView(_type, Rows[e.RowIndex].DataBoundItem as IObject);
            f.ShowDialog();
        }

        #region IDataControl Member

        public void SetDataSource<T>(params T[] dataSource) where T:class
        {
            // A null argument just empties the grid; items not of the list's element type fail in
            // Add.
            _dataSource.Clear();
            if (dataSource != null)
            {
                foreach (T item in dataSource)
                {
                    _dataSource.Add(item); 
                }
            }
        }
        public Int32 GetObjectCount()
        {
            return _dataSource.Count;
        }
        public T GetCurrentObject<T>() where T : class
        {
            // Returns the current row's bound object, or null when that object is not a T.
            return CurrentRow.DataBoundItem as T;
        }

        public T[] GetObjectList<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (DataGridViewRow item in Rows)
            {
                // The placeholder new row has no bound item and is skipped, so the result holds
                // only real objects.
                if (item.DataBoundItem != null)
                {
                    list.Add(item.DataBoundItem as T);
                }

            }
            return list.ToArray();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            
            SetText();
        }
        public void SetText()
        {
            // Called from OnHandleCreated; when MyType returns null for the type, the parent
            // caption is left unchanged.
            IMyType t=MyType.GetType(ObjectType,false);
            if (t != null)
            {
                // The parent caption becomes the table's Caption followed by "列表".
                Parent.Text = t.GetITable().Caption + "列表";
            }
        }
        #endregion
        
        #region IDataControl Member


        public void WriteValue()
        {
        }

        public void ReadValue()
        {
        }

        #endregion
    }

    /// <summary>
    /// Event data carrying a newly added object of type T, which handlers can replace through Obj.
    /// </summary>
    public class AddNewObjectEventArgs<T> : System.EventArgs where T : class
    {
        private T _obj;

        public T Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public AddNewObjectEventArgs(T newObj)
        {
            _obj = newObj;
        }
    }

    /// <summary>
    /// With view false by default, the parameterless form lets users add and delete rows.
    /// </summary>
    public class ObjectDataGridView<T> : ObjectDataGridView,IDataControl<T> where T : class,IObject
    {
        public ObjectDataGridView():this(false)
        {
        }
        public ObjectDataGridView(Boolean view):base(typeof(T),view)
        {
        }

        #region IDataControl<IObject> Member

        public T GetCurrentObject()
        {
            return base.GetCurrentObject<T>();
        }

        public T[] GetObjectList()
        {
            return base.GetObjectList<T>();
        }

        public void SetDataSource(params T[] objList)
        {
            base.SetDataSource<T>(objList);
        }

        #endregion
    }
}

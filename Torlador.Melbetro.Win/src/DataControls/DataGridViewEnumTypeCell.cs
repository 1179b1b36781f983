/*
 * Edits bit-flag enum values inside a grid. A single right click on a data row opens a borderless
 * popup form beside the pointer. The popup holds one check box for each nonzero item of the owning
 * column's EnumType, ticked from the cell value by bit tests. Hiding the popup writes the sum of
 * the ticked item values back into the cell that was clicked. Double-clicking the popup, leaving
 * the cell or right-clicking again all hide it, so each of them commits. The popup form and the
 * target cell are state shared by the show, hide and value methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{ 
    public class DataGridViewEnumTypeCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Created once per cell instance and reused; SetEnumType rebuilds its child controls on
        /// every show.
        /// </summary>
        private Form _frm = new Form();
        /// <summary>
        /// The cell that the popup writes to when it is hidden; OnMouseClick sets it before the
        /// popup is shown.
        /// </summary>
        private DataGridViewCell _currentCell;
        /// <summary>
        /// 获取此单元格的数据值的 System.Type。
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(object);
            }
        }
         
        /// <summary>
        /// 获取新行的默认 System.Windows.Forms.DataGridViewCell 的默认值。
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start at 0, which is the sum when no check box is ticked.
                return 0;
            }
        }
        /// <summary>
        /// 获取或设置单元格的值，该值包含在用户按某一键后可能已修改的编辑控件中
        /// </summary>
        public object Value
        {
            get
            {
                return base.Value;
            }
        }

        public DataGridViewEnumTypeCell():base()
        {
            Style.Format = "d";
            _frm.DoubleClick += new EventHandler(_frm_DoubleClick);
            _frm.VisibleChanged += new EventHandler(_frm_VisibleChanged);
        }

        private void _frm_VisibleChanged(object sender, EventArgs e)
        {
            if (!_frm.Visible)
            {
                // Runs on every hide, whatever caused it, so hiding commits the current check
                // state. On a second right click the hide happens before _currentCell is
                // reassigned, so the earlier cell receives its value.
                _currentCell.Value= GetValue();
            }
        }

        private void _frm_DoubleClick(object sender, EventArgs e)
        {
            _frm.Hide();
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Only a single right click on a real data row of this cell's column opens the popup;
            // header clicks give a RowIndex of -1.
            if (e.Button == System.Windows.Forms.MouseButtons.Right && e.ColumnIndex == ColumnIndex && e.Clicks == 1 && e.RowIndex > -1 && e.RowIndex < DataGridView.RowCount)
            {
                if(_frm!=null)
                    _frm.Hide();
                // Looked up from the event's row and column, so the later hide writes to the cell
                // that was clicked.
                _currentCell = DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                ShowEditControl(_currentCell.Value);
            }
            base.OnMouseClick(e);
        }
        protected override void OnLeave(Int32 rowIndex, Boolean throughMouseClick)
        {
            if (_frm.Visible)
            {
                _frm.Hide();    
            }
            base.OnLeave(rowIndex, throughMouseClick);
        }

        public void ShowEditControl(object value)
        {
            // The owning column must be a DataGridViewEnumTypeColumn; a null EnumType leaves the
            // popup empty.
            SetEnumType((DataGridView.Columns[ColumnIndex] as DataGridViewEnumTypeColumn).EnumType);
            // Values of other types, such as DBNull in an empty cell, skip this first pre-tick.
            if (value is Int32 || value is Enum)
                SetValue(value);
            _frm.ShowInTaskbar = false;
            _frm.ShowIcon = false;
            _frm.ControlBox = false;
            _frm.AutoSize = true;
            _frm.FormBorderStyle = FormBorderStyle.None;
            _frm.StartPosition = FormStartPosition.Manual;
            // Placed 30 pixels to the right of the pointer so the popup does not cover the click
            // point.
            _frm.Location = new Point(Control.MousePosition.X+30, Control.MousePosition.Y);
            _frm.Show();
            
            Int32 val = 0;
            // A second pass parses the value's string form, so a numeric string also ticks boxes.
            // For example, "5" ticks the items with values 1 and 4.
            if (Int32.TryParse(Convert.ToString(value), out val))
            {
                SetValue(val);
            }

        }

        public object GetValue()
        {
            Int32 val = 0;
            foreach (Control item in _frm.Controls)
            {
                // Sums the item values of the ticked boxes: with items 1, 2 and 4, ticking 1 and 4
                // gives 5. Every child is treated as a check box tagged with an EnumTypeItem,
                // which is how SetEnumType builds them.
                if ((item as CheckBox).Checked)
                    val += ((item as CheckBox).Tag as EnumTypeItem).Value;
            }
            return val;
        }
        public void SetValue(object value)
        {
            Int32 v = (Int32)value;
            Int32 itemValue = -1;
            foreach (Control item in _frm.Controls)
            {
                // A box is ticked only when all of its item's bits are set in v. For v = 5, items
                // 1 and 4 tick and item 2 does not; an item of 3 would need both bits 1 and 2.
                itemValue = ((item as CheckBox).Tag as EnumTypeItem).Value;
                (item as CheckBox).Checked = (v & itemValue) == itemValue;
            }
        }

        public void SetEnumType(Type t)
        {
            _frm.Controls.Clear();
            if (t == null)
                return;
            Int32 _x = 5; Int32 _y = 5;

            CheckBox cb = null;
            foreach (var item in MyType.GetEnumItems(t))
            {
                // Zero items are skipped, because a zero flag would always pass the bit test and
                // never add to the sum.
                if (item.Value != 0)
                {
                    cb = new CheckBox();

                    cb.AutoSize = true;
                    cb.Text = item.Text;
                    cb.Tag = item;
                    cb.Location = new Point(_x, _y);
                    _frm.Controls.Add(cb);
                    // Boxes stack downward from (5, 5), each 10 pixels below the last; _x never
                    // changes.
                    _y = _y + cb.Height + 10;
                }
            }
        }
    }
}

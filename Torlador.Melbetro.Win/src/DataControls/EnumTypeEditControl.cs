/*
 * A text box editor for bit-flag enum values. The number is kept in the base text, and a popup
 * form holds one check box for each nonzero item of ValueType. Double-clicking the box shows the
 * popup at the pointer and ticks boxes from the current number. Leaving the box hides the popup
 * and rewrites the text as the sum of the ticked item values. The shadowing Text property also
 * goes through the check boxes, so reading it returns that sum rather than the typed characters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{
    public class EnumTypeEditControl : TextBox
    {
        private System.Type _valueType;

        /// <summary>
        /// Hides TextBox.Text: the getter sums the ticked boxes and the setter parses and ticks
        /// them. Code that holds the control as a plain TextBox still sees the raw base text.
        /// </summary>
        public new String Text
        {
            get { return GetValue().ToString(); }
            set { SetValue(value); }
        }
        public Type ValueType
        {
            get { return _valueType; }
            // Assigning a type rebuilds the popup's check boxes for it.
            set { SetValueType(value); }
        }


        private Form _frm = new Form();

        public EnumTypeEditControl()
        {
            InitializeComponent();
            AutoSize = true;
            _frm.DoubleClick += new EventHandler(_frm_DoubleClick);
        }

        private void _frm_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the popup only sends it behind other windows; it stays visible until
            // the text box loses focus.
            _frm.SendToBack();
        }

        public EnumTypeEditControl(Type t) : this()
        {
            SetValueType(t);
        }

        public void SetValueType(Type t)
        {
            _frm.Controls.Clear();
            _valueType = t;
            if (t == null)
                return;
            Int32 _x = 5; Int32 _y = 5;

            CheckBox cb = null;
            foreach (var item in MyType.GetEnumItems(t))
            {
                // Zero items are skipped because they would always pass the bit test; boxes stack
                // downward from (5, 5), 10 pixels apart.
                if (item.Value != 0)
                {
                    cb = new CheckBox();
                    cb.AutoSize = true;
                    cb.Text = item.Text;
                    cb.Tag = item;
                    cb.Location = new Point(_x, _y);
                    _frm.Controls.Add(cb);
                    _y = _y + cb.Height + 10;
                }
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            _frm.ShowInTaskbar = false;
            _frm.ShowIcon = false;
            _frm.ControlBox = false;
            _frm.FormBorderStyle = FormBorderStyle.None;
            _frm.StartPosition = FormStartPosition.Manual;
            _frm.Location = Control.MousePosition;
            _frm.Show();
            Int32 val = 0;
            // Non-numeric text, such as an enum name, leaves the boxes as they were.
            if (Int32.TryParse(base.Text, out val))
            {
                SetValue(val);
            }
            base.OnDoubleClick(e);
        }
        protected override void OnLeave(EventArgs e)
        {
            _frm.Hide();
            base.OnLeave(e);
            // Runs after the popup is hidden, so the text is rewritten from the check boxes even
            // when nothing changed; with no type set it becomes "0".
            RefreshValue();
        }
        private void RefreshValue()
        {
            base.Text = GetValue().ToString();
        }
        public Object GetValue()
        {
            Int32 val = 0;
            foreach (Control item in _frm.Controls)
            {
                if ((item as CheckBox).Checked)
                    val += ((item as CheckBox).Tag as EnumTypeItem).Value;
            }
            return val;
        }
        public void SetValue(object value)
        {
            Int32 v = 0;
            // Text that does not parse leaves v at 0, which unticks every box and sets the text to
            // "0". A null value throws at ToString.
            Int32.TryParse(value.ToString(), out v);
            Int32 itemValue = -1;
            foreach (Control item in _frm.Controls)
            {
                // The same all-bits test as the grid cell: for v = 6, items 2 and 4 tick and item
                // 1 does not.
                itemValue = ((item as CheckBox).Tag as EnumTypeItem).Value;
                (item as CheckBox).Checked = (v &itemValue) == itemValue;
            }
            base.Text = v.ToString();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // EnumControl
            // 
            this.SuspendLayout();
            this.Name = "EnumControl";
            this.Size = new System.Drawing.Size(150, 24);
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
    }
}

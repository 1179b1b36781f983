/*
 * User control that builds an edit form for one model type from that type's schema. On load it
 * takes the properties marked visible on detail, sorts them by column index, and adds a label and
 * an input for each one on a grid of label/input column pairs. Each input gets a matching
 * ControlDataBinding. The control holds a typed list plus a current index; SetDataPosition and
 * SetDataSource choose the current object and push it into every binding, and WriteValue and
 * ReadValue pass through to the bindings. Building and relayout are started from a new thread that
 * only posts the work back to the UI thread, so the fields appear after OnLoad has returned.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Hook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    public partial class FieldSetControl : UserControl, IDataControl
    {
        #region controls

        private ToolTip _toolTip;
        private IContainer components;

        #endregion

        #region fields

        /// <summary>
        /// Control names join the table name and the column name. The indexers and FindControl
        /// depend on this exact format to find an input again.
        /// </summary>
        private const string INPUT_CONTROL_FORMAT_NAME = "ctr_{0}__{1}";
        private const string LABEL_CONTROL_FORMAT_NAME = "lab_{0}__{1}";
        /// <summary>
        /// Grid metrics in pixels. Each field takes a 90-wide label column and a 145-wide input
        /// column, rows are 21 high with 5 between them, and columns are separated by 10.
        /// </summary>
        private int __RowHeight = 21;
        private int __LabelWidth = 90;
        private int __InputWidth = 145;
        private int __RowMargin = 5;
        private int __ColumnMargin = 10;

        /// <summary>
        /// Correction added to Controls.Count to get the next grid slot. Each foreign-key add
        /// button is a child with no slot and subtracts 1; each failed input leaves its slot empty
        /// and adds 1.
        /// </summary>
        private int _countCorrect = 0;

        private IMyType _modelSchema;
        private Font ControlFont = new Font("宋体", 10);
        /// <summary>
        /// Index of the current object in _dataSource; it is -1 after ClearObjecs or when the list
        /// is empty.
        /// </summary>
        private int _currentIndex = 0;
        private Type _type;
        private IList _dataSource;
        private ControlDataSourceContainer _controlDataSourceContanier = new ControlDataSourceContainer();
        private List<ControlDataBinding> _controlDataBindings = new List<ControlDataBinding>();
        private bool _autoAddLabel = true;
        private bool _autoAddInput = true;
        private DataStateType _dataState;
        private ReadAlignmentType _readAlignment;
        /// <summary>
        /// Starts true and is cleared once InitialControlsInvoke has added the fields; the layout
        /// wait loop polls it.
        /// </summary>
        private bool _isBusy = true;
        /// <summary>
        /// Counts label columns and input columns separately, so a value of 2 means one field per
        /// row.
        /// </summary>
        private int _columnCount = 1;

        #endregion

        #region construction method

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = AutoScaleMode.Font;
            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 1000;
            _toolTip.ReshowDelay = 500;
            _toolTip.ShowAlways = true;
        }

        /// <summary>
        /// Reached only through the public constructor, which chains to it with this().
        /// </summary>
        private FieldSetControl()
        {
            this.InitializeComponent();

            // With GrowOnly the control grows to fit its children but never shrinks below its
            // current size.
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowOnly;

            this.SetStyles();
        }
        private void SetStyles()
        {
            this.SetStyle(ControlStyles.UserPaint
                          | ControlStyles.ResizeRedraw
                          | ControlStyles.AllPaintingInWmPaint
                          | ControlStyles.OptimizedDoubleBuffer,
                          true);
            this.UpdateStyles();
        }

        public FieldSetControl(Type type, ReadAlignmentType readAlignment, int columnCount)
            : this()
        {
            this._type = type;
            this._modelSchema = MyType.GetType(type, false);

            if (this._modelSchema == null)
                throw new System.Exception("Get modelSchema is null.");
            if (readAlignment == ReadAlignmentType.None)
                throw new System.Exception("Argument 'type' must be LeftRight or TopBottom.");
            // Each field needs a label column and an input column, so a zero or odd count is
            // rejected.
            if (columnCount % 2 != 0 || columnCount == 0)
                throw new System.Exception("Argument 'columnCount' must be than 0 and mode 2 equals 0.");

            this.ReadAlignment = readAlignment;
            this.ColumnCount = columnCount;

            // The list is a List of the model type, so adding an object of another type through
            // IList throws.
            this._dataSource = Activator.CreateInstance(typeof(List<>).MakeGenericType(this._type)) as IList;
        }

        public void SetText()
        {
            this.Text = _modelSchema.GetITable().Caption;

            // A GroupBox parent shows only the table caption. Other parents get the caption plus a
            // suffix chosen by the current object's Update state.
            if (Parent == null)
                return;
            if (Parent is GroupBox)
            {
                this.Parent.Text = _modelSchema.GetITable().Caption;
            }
            else
            {
                // For example, with caption "Orders", a current object in Update state gives
                // "Orders-" plus its Text. An empty list or any other state gives "Orders *".
                var b = GetCurrentObject<IBizObject>();
                if (this.Parent != null)
                    Parent.Text = base.Text + (b != null && b.HasState(ObjectStateType.Update) ? "-" + b.Text : " *");
            }
        }

        #endregion

        #region delegate&event

        public delegate void FieldAddEventHandler<T>(T obj, string fieldName);

        public event EventHandler LastInputControl;

        #endregion

        #region properties

        public bool AutoAddLabel
        {
            get { return this._autoAddLabel; }
            set { this._autoAddLabel = value; }
        }
        public bool AutoAddInput
        {
            get { return _autoAddInput; }
            set { this._autoAddInput = value; }
        }
        public Type ObjectType
        {
            get { return this._type; }
        }
        /// <summary>
        /// When the only child is a PictureBox, such as the one SetBackground adds to an empty
        /// control, children are added to and looked up inside that picture box. The background
        /// therefore has to be set before the fields are built.
        /// </summary>
        public new ControlCollection Controls
        {
            get
            {
                if (base.Controls.Count == 1 && base.Controls[0].GetType() == typeof(PictureBox))
                    return base.Controls[0].Controls;
                return base.Controls;
            }
        }
        public IList DataSource
        {
            get { return this._dataSource; }
        }

        public List<ControlDataBinding> ControlDataBindings
        {
            get { return this._controlDataBindings; }
            private set { this._controlDataBindings = value; }
        }

        public string this[string columnName]
        {
            // The name uses this schema's table name, so it only matches inputs whose field
            // reports the same table name.
            get { return this.FindControl(string.Format(INPUT_CONTROL_FORMAT_NAME, _modelSchema.GetITable().Name, columnName)).Text; }
        }

        public string this[string objectName, bool isControlName]
        {
            get
            {
                // With isControlName set, objectName must be a full control name such as those
                // built from the two name formats.
                if (isControlName)
                    return this.FindControl(objectName).Text;
                return this.FindControl(string.Format(INPUT_CONTROL_FORMAT_NAME, _modelSchema.GetITable().Name, objectName)).Text;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set { _isBusy = value; }
        }

        public DataStateType DataState
        {
            get { return this._dataState; }
            private set { this._dataState = value; }
        }

        public ReadAlignmentType ReadAlignment
        {
            get { return _readAlignment; }
            protected set { _readAlignment = value; }
        }

        public int ColumnCount
        {
            get { return _columnCount; }
            protected set { _columnCount = value; }
        }

        #endregion

        #region load

        public Font GetControlFont()
        {
            // The thresholds are strictly greater-than. A working-area width of 1024 gives 9 pt,
            // and 1366 gives 11 pt.
            var screenWidth = Screen.PrimaryScreen.WorkingArea.Width;

            float size = 8.5f;
            if (screenWidth > 800)
                size = 9f;
            if (screenWidth > 1024)
                size = 10f;
            if (screenWidth > 1152)
                size = 10.5f;
            if (screenWidth > 1280)
                size = 11f;

            return new Font("宋体", size);
        }
        /// <summary>
        /// 设置背景
        /// </summary>
        public void SetBackground(Image image)
        {
            // The picture box takes the image's size and goes through the Controls property, so a
            // second background nests inside the first.
            var p = new PictureBox();
            p.Size = image.Size;
            p.Image = image;
            this.Controls.Add(p);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The font is chosen before the fields are built, and the fields themselves are built
            // later on the UI thread.
            this.ControlFont = GetControlFont();
            this.LoadControls();
        }
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // The caption is recomputed on every parent change because SetText treats GroupBox
            // parents and other parents differently.
            SetText();
        }

        #endregion

        #region load fields

        private void LoadControls()
        {
            // The thread only calls BeginInvoke, so InitialControlsInvoke runs later on the UI
            // thread, after OnLoad has returned.
            var thread = new Thread(new ThreadStart(InitialControls));
            thread.Start();
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitialControls()
        {
            this.BeginInvoke(new VoidDelegate(InitialControlsInvoke));
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitialControlsInvoke()
        {
            _isBusy = true;
            // Only properties that carry the detail-visible flag are shown, in ascending column
            // index order.
            List<PropertyInfo> infos = new List<PropertyInfo>(this._modelSchema.GetProperties(ViewFlag.VisbileOnDetail));
            infos.Sort(Compare);
            if (Parent is GroupBox)
            {
                // For example, with 2 columns and 5 fields the width is (145+90+20)*2/2+10 = 265
                // and the rows are GetRowCount(10,2) = 5. The height is 26*5+10+20 = 160.
                this.Parent.Size = new Size((__InputWidth + __LabelWidth + __ColumnMargin * 2) * this._columnCount / 2 + __ColumnMargin,
                                           (__RowHeight + __RowMargin) * GetRowCount(infos.Count * 2, _columnCount) + __RowMargin * 2 + 20);
            }
            foreach (PropertyInfo p in infos)
            {
                // Each field adds two grid slots, one for the label and one for the input, so the
                // slot total is twice the field count.
                AddLabelControl(p, infos.Count * 2);
                AddInputControl(p, infos.Count * 2);
            }
            _isBusy = false;

            // Bindings exist only after every input has been added, so the current object is
            // pushed only at this point.
            BindingData();
        }

        private int Compare(PropertyInfo p1, PropertyInfo p2)
        {
            // Sorts ascending by the schema column index of each property.
            return (this._modelSchema.GetTableField(p1).ColumnIndex - this._modelSchema.GetTableField(p2).ColumnIndex);
        }

        /// <summary>
        /// 添加标签控件
        /// </summary>
        /// <param name="p"></param>
        /// <param name="controlCount"></param>
        private void AddLabelControl(PropertyInfo p, int controlCount)
        {
            Label label = new Label();

            ITableField f = this._modelSchema.GetTableField(p);
            label.Name = string.Format(LABEL_CONTROL_FORMAT_NAME, f.TableName, f.ColumnName);
            // A bool field leaves its label empty because its CheckBox shows the caption.
            if (p.PropertyType != typeof(bool))
                label.Text = f.Caption;
            label.AutoSize = false;
            label.Size = new Size(__LabelWidth, __RowHeight);
            label.TextAlign = ContentAlignment.MiddleRight;
            // Labels and inputs alternate, so with LeftRight and 2 columns a label lands in column
            // 0 and its input in column 1 of the same row.
            label.Location = GetControlLocation(this.Controls.Count + _countCorrect, ReadAlignment, GetRowCount(controlCount, ColumnCount), ColumnCount);

            this.Controls.Add(label);
        }

        /// <summary>
        /// 添加输入控件
        /// </summary>
        private void AddInputControl(PropertyInfo p, int controlCount)
        {
            Type type = this.ObjectType;
            PropertyFlagAttribute flagAttr = null;
            ITableField f = this._modelSchema.GetTableField(p);
            try
            {
                Control input = null;
                flagAttr = p.GetCustomAttribute<PropertyFlagAttribute>();
                if (flagAttr != null)
                {
                    PropertyFlag flag = flagAttr.Flag;
                }
                ForeignerKeyAttribute fkAttr = p.GetCustomAttribute<ForeignerKeyAttribute>();
                // A foreign key to a different model type gets an editable dropdown filled from
                // that type. A key that points back to the same type falls through to the other
                // branches.
                if (fkAttr != null && fkAttr.ModelType != type)
                {
                    ComboBox ctr = new ComboBox();
                    ctr.DropDownStyle = ComboBoxStyle.DropDown;
                    _controlDataSourceContanier.BindingDataSource(ctr, fkAttr.ModelType, fkAttr.KeyColumn, fkAttr.TextColumnFormatString);

                    input = ctr;
                    this.ControlDataBindings.Add(new ControlDataBinding(input, "SelectedValue", this.ObjectType, p.Name));
                }
                else if (p.PropertyType.IsEnum)
                {
                    // Enums marked BitEnumAttribute get the enum editor bound through Text. Other
                    // enums get a fixed DropDownList bound through SelectedValue.
                    if (p.PropertyType.GetCustomAttributes(typeof(BitEnumAttribute), false).Length != 0)
                    {
                        input = new EnumTypeEditControl(p.PropertyType);
                        this.ControlDataBindings.Add(new ControlDataBinding(input, "Text", this.ObjectType, p.Name));
                    }
                    else
                    {
                        var ctr = new ComboBox();
                        ctr.DropDownStyle = ComboBoxStyle.DropDownList;
                        _controlDataSourceContanier.BindingDataSource(p.PropertyType, ctr);

                        input = ctr;
                        this.ControlDataBindings.Add(new ControlDataBinding(input, "SelectedValue", this.ObjectType, p.Name));
                    }
                }
                else if (p.PropertyType == typeof(bool))
                {
                    input = new CheckBox() { Text = f.Caption };
                    this.ControlDataBindings.Add(new ControlDataBinding(input, "Checked", this.ObjectType, p.Name));
                }
                else
                {
                    input = new TextBox() { BorderStyle = BorderStyle.FixedSingle };
                    this.ControlDataBindings.Add(new ControlDataBinding(input, "Text", this.ObjectType, p.Name));
                }

                input.Name = string.Format(INPUT_CONTROL_FORMAT_NAME, f.TableName, f.ColumnName);
                input.Size = new Size(__InputWidth, __RowHeight);
                // The label has just been added, so the input takes the next slot index.
                input.Location = GetControlLocation(this.Controls.Count + _countCorrect, ReadAlignment, GetRowCount(controlCount, ColumnCount), ColumnCount);
                input.Tag = p;
                // The Enter key is handled so that it moves focus on to the next input.
                input.KeyDown += FieldsControl_KeyDown;

                this.Controls.Add(input);
                if (fkAttr != null && fkAttr.ModelType != type)
                {
                    var b = new Button();
                    b.Size = new Size(23, input.Height);
                    // The add button sits 5 px to the right of its input on the same row. Clicking
                    // it opens a modal FormDataView for the key's model type.
                    b.Location = new Point(input.Location.X + input.Width + 5, input.Location.Y);
                    b.Image = Resource.btnAdd;
                    b.ImageAlign = ContentAlignment.MiddleCenter;
                    b.FlatStyle = FlatStyle.Flat;
                    b.Click += (sender, e) =>
                    {
                        if (fkAttr != null)
                        {
                            var winDataView = new FormDataView(fkAttr.ModelType);
                            winDataView.ShowDialog();
                        }
                    };
                    this.Controls.Add(b);

                    // The button counts in Controls.Count without taking a slot, so the correction
                    // subtracts it back out.
                    --_countCorrect;
                }

                // The tooltip shows the field's Remark, or its Caption when the Remark is null or
                // empty.
                _toolTip.SetToolTip(input, string.IsNullOrEmpty(f.Remark) ? f.Caption : f.Remark);
            }
            catch (System.Exception e)
            {
                // The label is already placed, so adding 1 keeps the next label from landing in
                // the missing input's slot. The error is reported through the hook and not
                // rethrown, so the remaining fields are still built.
                ++_countCorrect;
                new ExceptionHook<ErrorCodes>(ErrorCodes.Undefined, "AddInputControl()", e.ToString()).Submit(OperationType.CommitAndError);
            }
        }

        public void LayoutControls(ReadAlignmentType type, int columnCount)
        {
            // Layout is skipped when either AutoAdd flag is off, and also when neither the
            // alignment nor the column count has changed.
            if (!AutoAddInput || !AutoAddLabel)
                return;

            if (this.ReadAlignment != type || this.ColumnCount != columnCount)
            {
                this.ReadAlignment = type;
                this.ColumnCount = columnCount;

                // As with loading, the thread only posts LayoutControls back to the UI thread.
                var thread = new Thread(new ThreadStart(LayoutControlsInvoke));
                thread.Start();
            }
        }

        private void LayoutControlsInvoke()
        {
            this.BeginInvoke(new VoidDelegate(LayoutControls));
        }
        private void LayoutControls()
        {
            LayoutControls(this, ReadAlignment, ColumnCount);
        }

        private void LayoutControls(Control parent, ReadAlignmentType type, int columnCount)
        {
            if (parent == null)
                return;

            int count = 0;
            // Sleeps 20 ms per pass while the control is busy, for at most one pass per child, and
            // then goes on regardless.
            while (_isBusy && count < this.Controls.Count)
            {
                ++count;
                Thread.Sleep(20);
            }

            int index = 0;
            int buttonCount = 0;
            foreach (Control c in parent.Controls)
                if (c is Button)
                    ++buttonCount;
            // Buttons take no slot, so they are left out of the row count. For example, 3 fields
            // with one foreign key make 7 children, 6 of them slot controls, which gives 3 rows in
            // 2 columns.
            int rowCount = GetRowCount(parent.Controls.Count - buttonCount, columnCount);
            // For example, 2 columns and 3 rows give a size of (90+145)*2+10*3 = 500 by 3*26+10 =
            // 88.
            parent.Size = new Size((__LabelWidth + __InputWidth) * columnCount + __ColumnMargin * (columnCount + 1),
                                   rowCount * (__RowHeight + __RowMargin) + 10);
            Control lastInput = null;
            foreach (Control c in parent.Controls)
            {
                if (c is Button)
                {
                    // Add buttons take no grid slot and stay 5 px right of their input.
                    if (lastInput != null)
                        c.Location = new Point(lastInput.Location.X + lastInput.Width + 5, lastInput.Location.Y);
                    continue;
                }
                // The other children take the grid slots in z-order.
                c.Location = this.GetControlLocation(index++, type, rowCount, columnCount);
                lastInput = c;
            }
        }

        private int GetRowCount(int controlCount, int columnCount)
        {
            // Rounds up, so 7 controls in 2 columns give 3+1 = 4 rows.
            return controlCount / columnCount + (controlCount % columnCount == 0 ? 0 : 1);
        }

        private Point GetControlLocation(int index, ReadAlignmentType type, int rowCount, int columnCount)
        {
            int rowIndex = 0, columnIndex = 0;
            switch (type)
            {
                case ReadAlignmentType.LeftRight:
                    // LeftRight fills each row from left to right, so index 5 with 4 columns goes
                    // to row 1, column 1.
                    rowIndex = index / columnCount;
                    columnIndex = index % columnCount;
                    break;
                case ReadAlignmentType.TopBottom:
                    // TopBottom keeps each label/input pair together and runs pairs down a column
                    // pair. With 3 rows, index 7 is pair 3, which goes to row 0 and column 3/3*2+1
                    // = 3.
                    rowIndex = index / 2 % rowCount;
                    columnIndex = index / 2 / rowCount * 2 + index % 2;
                    break;
                default:
                    throw new System.Exception("暂未实现该布局方式。");
            }

            return GetControlLocation(rowIndex, columnIndex);
        }

        private Point GetControlLocation(int rowIndex, int columnIndex)
        {
            int x, y;

            // Even columns hold labels and odd columns hold inputs. Columns 0 to 3 start at x =
            // 10, 110, 265 and 365, and row r starts at y = r*26+5.
            if (columnIndex % 2 == 0)
            {
                x = (columnIndex / 2) * (__LabelWidth + __ColumnMargin + __InputWidth + __ColumnMargin) + __ColumnMargin;
                y = rowIndex * (__RowHeight + __RowMargin) + __RowMargin;
            }
            else
            {
                x = __LabelWidth + __ColumnMargin + (columnIndex / 2) * (__LabelWidth + __ColumnMargin + __InputWidth + __ColumnMargin) + __ColumnMargin;
                y = rowIndex * (__RowHeight + __RowMargin) + __RowMargin;
            }

            return new Point(x, y);
        }

        private void FieldsControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                // Enter acts as Tab. When no control follows, ProcessTabKey returns false and
                // LastInputControl is raised with the key arguments.
                if (!this.ProcessTabKey(true))
                {
                    if (this.LastInputControl != null)
                        this.LastInputControl(this, e);
                }
            }
        }
        private void FieldsControl_GotFocus(object sender, EventArgs e)
        {
        }

        private void FieldsControl_Leave(object sender, EventArgs e)
        {
        }

        #endregion

        #region methods

        public void SetDataPosition(int p, DataStateType type)
        {
            if (p < 0)
                throw new System.Exception("Argument 'p' must be than 0.");
            try
            {
                // Positions past the end are clamped to the last item, so p = 10 with 3 items
                // gives 2. An empty list gives -1, which BindingData skips.
                _currentIndex = p > _dataSource.Count - 1 ? _dataSource.Count - 1 : p;
            }
            catch (System.Exception x)
            {
                new ExceptionHook<ErrorCodes>(ErrorCodes.Undefined, "SetDataPosition()", x.ToString()).Submit(OperationType.CommitAndError);
            }

            BindingData();
            SetText();
        }

        private void BindingData()
        {
            // With no current object nothing is pushed, and the inputs keep their previous
            // contents.
            if (_dataSource.Count == 0 || _currentIndex < 0)
                return;

            object obj = _dataSource[_currentIndex];
            foreach (ControlDataBinding control in _controlDataBindings)
            {
                control.BindingData(obj);
            }
        }

        public void SetDataSource<T>(params T[] objList) where T : class
        {
            // Items are appended to the current list, not swapped in for it, and the position then
            // moves to the last item.
            foreach (T item in objList)
                _dataSource.Add(item);
            SetDataPosition(_dataSource.Count - 1, DataStateType.Normal);
        }

        public void ClearObjecs()
        {
            _dataSource.Clear();
            // The controls are not refreshed here, so they still show the last bound object.
            _currentIndex = -1;
        }

        public T[] GetObjectList<T>() where T : class
        {
            int count = 0;
            var list = new T[_dataSource.Count];
            // Each element is cast to IObject, and elements that are not T become null in the
            // result array.
            foreach (IObject item in _dataSource)
            {
                list[count] = item as T;
                ++count;
            }

            return list;
        }

        public T GetCurrentObject<T>() where T : class
        {
            // This assumes _currentIndex points inside the list whenever the list is not empty.
            if (_dataSource.Count > 0)
                return _dataSource[_currentIndex] as T;
            return null;
        }

        public void FocusFirst()
        {
        }

        public Control FindControl(string controlName)
        {
            // Searches every level under the Controls property, including the background picture
            // box, and returns the first match or null.
            Control[] controls = this.Controls.Find(controlName, true);
            if (controls.Length == 0)
                return null;
            return controls[0];
        }

        public void WriteValue()
        {
            foreach (ControlDataBinding cdb in ControlDataBindings)
            {
                cdb.WriteValue();
            }
        }

        public void ReadValue()
        {
            foreach (ControlDataBinding cdb in ControlDataBindings)
            {
                cdb.ReadValue();
            }
        }

        #endregion
    }
}

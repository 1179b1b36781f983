/*
 * Shows one or more FieldSetControl panels, each bound to IObject data, stacked vertically under a
 * toolbar strip. Constructors build the panels and record them in _fsList in creation order, and
 * every public method addresses a panel by its position in that list. WriteValue pushes the bound
 * data into the controls and ReadValue copies control values back, either for one panel or, with a
 * negative index, for all of them. Load, get and position calls are forwarded unchanged to the
 * chosen panel. The generic subclasses only turn their type arguments into base constructor calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Win.DataControls;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// 数据表单视图。
    /// </summary>
    public class FormDataView : Form
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        protected FormDataView()
        {
            // Creates the components container that Dispose checks, so it has to run before the
            // form is used.
            this.InitializeComponent();
            this.AutoSize = true;
            // The form enlarges to fit the panels as they grow, but it never shrinks back.
            this.AutoSizeMode = AutoSizeMode.GrowOnly;
            // With the bar docked at the top, each panel's Top is measured from the bar's height.
            _bar.Dock = DockStyle.Top;
            Controls.Add(_bar);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public FormDataView(Type t,  IObject obj):this()
        {
            FieldSetControl fs = new FieldSetControl(t,ReadAlignmentType.TopBottom,4);
            // The single object passed in becomes this panel's data source.
            fs.SetDataSource<IObject>(obj);
            // The panel sits 5 pixels below the toolbar.
            fs.Location = new Point(0, _bar.Height + 5);
            this.Controls.Add(fs);
            // Being the only panel, it is index 0 for every indexed method.
            _fsList.Add(fs);
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="types"></param>
        public FormDataView(params Type[] types)
        {
            // Holds the Y position for the next panel. With a bar 24 pixels high, the first panel
            // starts at 29 and each later one starts 5 pixels below the previous panel's Bottom.
            int top = _bar.Height + 5;
            // This constructor does not chain to the protected one, so it adds the toolbar itself.
            Controls.Add(_bar);            
            foreach (var type in types)
            {
                FieldSetControl fs = new FieldSetControl(type,ReadAlignmentType.TopBottom,4);
                // Builds a fresh instance of each type by its full name through the type's own
                // assembly, which uses the parameterless constructor. The as cast yields null for
                // a type that does not implement IObject.
                fs.SetDataSource<IObject>(type.Assembly.CreateInstance(type.FullName) as IObject);
                fs.Location = new Point(0, top);
                // A panel grows once its fields are built, so the panels below it move down.
                fs.SizeChanged += (s, e) => { int y = _bar.Height + 5; foreach (var f in _fsList) { f.Top = y; y = f.Bottom + 5; } };
                this.Controls.Add(fs);
                // Uses this panel's Bottom at creation time. The SizeChanged handler corrects the
                // position later if the size changes.
                top = fs.Bottom + 5;
                _fsList.Add(fs);
            }
        }

        /// <summary>
        /// 将数据显示到控件。
        /// </summary>
        /// <param name="index"></param>
        public void WriteValue(int index=-1)
        {
            // Only the upper bound is checked here. An index equal to Count throws, while -1, the
            // default, selects every panel.
            if (index>_fsList.Count-1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            if (index<0)
            {
                foreach (var item in _fsList)
                {
                    item.WriteValue();
                }
                return;
            }
            // Moves one panel's data source values into its controls.
            _fsList[index].WriteValue();
        }

        /// <summary>
        /// 将控件值读取到数据上。
        /// </summary>
        /// <param name="index"></param>
        public void ReadValue(int index = -1)
        {
            // Same bounds rule as WriteValue: a negative index reads every panel back into its
            // data.
            if (index > _fsList.Count - 1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            if (index<0)
            {
                foreach (var item in _fsList)
                {
                    item.ReadValue();
                }
                return;
            }
            _fsList[index].ReadValue();
        }

        /// <summary>
        /// 设置面板数据。
        /// </summary>
        /// <param name="index"></param>
        /// <typeparam name="T"></typeparam>
        public void LoadObjects<T>(int index=0, params T[] objs) where T:class,IObject
        {
            // Index 0 is the default and refers to the first panel that was created.
            if (index > _fsList.Count - 1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            // The whole params array is handed to the panel as its new data source.
            _fsList[index].SetDataSource(objs);
        }

        /// <summary>
        /// 返回当前面板的数据列表。
        /// </summary>
        /// <param name="index"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T[] GetObjects<T>(int index=0)where T:class,IObject
        {
            if (index > _fsList.Count - 1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            // Returns the chosen panel's data list, typed as T.
            return _fsList[index].GetObjectList<T>();
        }

        /// <summary>
        /// 返回当前数据的当前记录。
        /// </summary>
        /// <param name="index"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetCurrentObject<T>(int index=0) where T : class, IObject
        {
            if (index > _fsList.Count - 1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            // Returns the record the chosen panel is currently showing.
            return _fsList[index].GetCurrentObject<T>();
        }

        /// <summary>
        /// 设置数据位置。
        /// </summary>
        /// <param name="index">面板索引。</param>
        /// <param name="objectIndex">数据索引。</param>
        /// <param name="type"></param>
        public void SetObjectPosition(int index, int objectIndex, DataStateType type)
        {
            if (index > _fsList.Count - 1)
            {
                throw new System.Exception("index 超出数组长度。");
            }
            // objectIndex and type are passed to the panel as they are.
            _fsList[index].SetDataPosition(objectIndex, type);
        }

        /// <summary>
        /// 添加工具栏按钮。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="img"></param>
        /// <param name="handler"></param>
        public void AddButton (string text,Image img, EventHandler handler)
        {
            // A null handler is rejected before any toolbar item is added.
            if(handler==null)
            {
                throw new ArgumentNullException("handler");
            }
            // The wrapper lambda forwards the clicked item's sender and event args to the caller's
            // handler.
            _bar.Items.Add(text, img, (sender, e) => 
            {
                handler(sender, e);
            });
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components stays null when the form was built by the params Type[] constructor,
            // because that path never calls InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "FormDataView";
        }

        /// <summary>
        /// Order matches creation order, and the index arguments of the public methods refer to it.
        /// </summary>
        private List<FieldSetControl> _fsList = new List<FieldSetControl>();
        /// <summary>
        /// 工具栏。
        /// </summary>
        protected DynamicMenuStrip _bar = new DynamicMenuStrip();
        private IContainer components;

        #endregion
    }

    /// <summary>
    /// 数据表单视图。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FormDataView<T> : FormDataView
      where T : class, IObject
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public FormDataView(T obj) :base (typeof(T),obj)
        {
        }

    }

    /// <summary>
    /// 数据表单视图。
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class FormDataView<T1,T2>:FormDataView
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public FormDataView():base(typeof(T1),typeof(T2))
        {
        }

    }
}

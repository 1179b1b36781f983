/*
 * A header/detail editor for MajorSubObject items. A field set in a top group box edits the header
 * object, and an object grid fills the rest with the detail objects. The type constructor builds
 * both children and a List of the closed MajorSubObject<tMajor, tSub> type. SetDataSource fills
 * that list and loads its item at _currentIndex into the children. GetCurrentObject writes edits
 * back before rebuilding that item's details. The parent caption is set once a handle exists and
 * again after each load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Relations;

namespace Torlador.Melbetro.Win.DataControls
{
    public class MajorSubControl : System.Windows.Forms.UserControl, IDataControl
    {
        private ReadAlignmentType _rType;
        private Int32 _columnCount;

        private GroupBox _gbMajor;
        private GroupBox _gbSub;

        /// <summary>
        /// The child editor for the header object; this spelling of the name is used throughout.
        /// </summary>
        protected FieldSetControl _filedSet;
        protected ObjectDataGridView _objectGrid;
        protected Type _tMajor;
        protected Type _tSub;
        /// <summary>
        /// The closed List of ObjectType built in Initialization; its Add throws ArgumentException
        /// for items of any other type.
        /// </summary>
        protected IList _dataSource;
        /// <summary>
        /// Index of the item shown in the editors; this class never changes it from 0, so only the
        /// first loaded item reaches them.
        /// </summary>
        private Int32 _currentIndex = 0;

        private Type _objectType;
        /// <summary>
        /// 表结构类型
        /// </summary>
        public virtual Type ObjectType { get { return _objectType; } }

        /// <summary>
        /// Sets options only; the children and the list stay null until Initialization runs with
        /// _tMajor and _tSub assigned.
        /// </summary>
        protected MajorSubControl(ReadAlignmentType type, Int32 columnCount, String text)
        {
            _rType = type;
            _columnCount = columnCount;
            Text = text;
        }
        public MajorSubControl(Type tMajor, Type tSub, ReadAlignmentType type, Int32 columnCount, String text)
            : this(type, columnCount, text)
        {
            _tMajor = tMajor;
            _tSub = tSub;
            Dock = DockStyle.Fill;
            Initialization();
        }

        protected void Initialization()
        {
            _gbMajor = new GroupBox(); _gbMajor.Dock = DockStyle.Top;
            _gbSub = new GroupBox(); _gbSub.Dock = DockStyle.Fill;

            // For example, types A and B give MajorSubObject<A, B>, and the list below becomes
            // List<MajorSubObject<A, B>>.
            _objectType = typeof(MajorSubObject<,>).MakeGenericType(new Type[] { _tMajor, _tSub });
            _dataSource = (Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] { _objectType }))) as IList;

            _filedSet = new FieldSetControl(_tMajor, _rType, _columnCount);
            _filedSet.Dock = DockStyle.Fill;

            // The grid is built with view false, so users can add and delete detail rows.
            _objectGrid = new ObjectDataGridView(_tSub, false);
            _objectGrid.Dock = DockStyle.Fill;

            _gbMajor.Controls.Add(_filedSet);
            _gbSub.Controls.Add(_objectGrid);

            // The fill-docked box is added before the top-docked one. WinForms docks later
            // children first, so the header box takes the top strip and the detail box fills what
            // remains.
            Controls.AddRange(new Control[] { _gbSub, _gbMajor });
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SetText();
        }
        /// <summary>
        /// 设置标头
        /// </summary>
        public void SetText()
        {
            // Inside a GroupBox the parent caption is just Text. Otherwise the header record
            // decides the suffix: "-" plus its text while it is in the New state, otherwise "
            // *". Before it has a parent (SetDataSource of one object must come first) there is
            // none to set.
            if (Parent == null)
                return;
            if (Parent is GroupBox)
                Parent.Text = this.Text;
            else
            {
                IBizObject o = _filedSet.GetCurrentObject<IBizObject>();
                if (o != null)
                {
                    Parent.Text = Text + (o.HasState(ObjectStateType.New) ? "-" + o.Text : " *");
                }
            }
        }
        #region IDataControl<T> Member

        public T1 GetMajorObject<T1>() where T1 : class, IObject
        {
             return _filedSet.GetCurrentObject<T1>();
        }
        public T2[] GetSubObjectList<T2>() where T2 : class, IObject
        {
            return _objectGrid.GetObjectList<T2>();
        }

        /// <summary>
        /// Pending edits from both child controls are written back first. The grid rows then
        /// become the details of the item at _currentIndex, which nothing here changes from 0.
        /// </summary>
        public T GetCurrentObject<T>() where T : class
        {
            _filedSet.WriteValue();
            _objectGrid.WriteValue();
            IMajorSubObjects obj = _dataSource[_currentIndex] as IMajorSubObjects;
            // the grid's rows are the details (AddSubs adds to those there)
            obj.ClearSubs();
            obj.AddSubs<IObject>(_objectGrid.GetObjectList<IObject>());
            return obj as T;
        }

        public T[] GetObjectList<T>() where T : class
        {
            Int32 i = 0;
            // Items that are not T come back as null entries, so the array length always equals
            // the number of loaded items.
            T[] objs = new T[_dataSource.Count];
            foreach (IMajorSubObjects item in _dataSource)
            {
                objs[i] = item as T;
                i++;
            }
            return objs as T[];
        }

        public void SetDataSource<T>(params T[] objList) where T : class
        {
            // Clearing first makes each call replace the previous set; an empty objList makes the
            // index lookup below throw ArgumentOutOfRangeException.
            _dataSource.Clear();
            foreach (T item in objList)
            {
                _dataSource.Add(item);
            }
            IMajorSubObjects obj = _dataSource[_currentIndex] as IMajorSubObjects;
            // Header and details go to separate children typed only as IObject; each child's own
            // type decides how they are shown.
            _filedSet.SetDataSource<IObject>(obj.GetMajor<IObject>());
            _objectGrid.SetDataSource<IObject>(obj.GetSubList<IObject>());
            SetText();
        }

        public void WriteValue()
        {
            // Flushes only the header editor; grid rows are taken back in GetCurrentObject.
            _filedSet.WriteValue();
        }

        public void ReadValue()
        {
        }

        #endregion
    }
}

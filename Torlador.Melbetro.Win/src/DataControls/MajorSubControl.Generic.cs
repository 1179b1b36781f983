/*
 * A typed wrapper over MajorSubControl for a header type T1 and a detail type T2. It exposes
 * IDataControl of MajorSubObject<T1, T2> by forwarding to the base generic methods with that pair
 * type.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    public class MajorSubControl<T1, T2> : MajorSubControl, IDataControl<MajorSubObject<T1, T2>>
        where T1 : class, IBizObject, new()
        where T2 : class, IBizObject, new()
    {
        public MajorSubControl(ReadAlignmentType type, Int32 columnCount, String text)
            : base(typeof(T1), typeof(T2), type, columnCount, text)
        {
        }
        public virtual void SetDataSource(MajorSubObject<T1, T2> obj)
        {
            // This single-object overload is allowed only before the control has a parent, and
            // throws once one is set; the params overload below has no such check.
            if (Parent != null)
                throw new System.Exception("Call SetDataSource(T1 obj, IEnumerable<T2> list) must before control added parent control. ");
            // The base shows the pair's header in the field set and its detail list in the grid.
            SetDataSource<MajorSubObject<T1, T2>>(obj);
        }
        #region IDataControl<MajorSubControl<T1,T2>> 成员

        public MajorSubObject<T1, T2> GetCurrentObject()
        {
            return base.GetCurrentObject<MajorSubObject<T1, T2>>();
        }

        public MajorSubObject<T1, T2>[] GetObjectList()
        {
            return base.GetObjectList<MajorSubObject<T1, T2>>();
        }

        public void SetDataSource(params MajorSubObject<T1, T2>[] objList)
        {
            SetDataSource<MajorSubObject<T1, T2>>(objList);
        }

        #endregion
    }
}

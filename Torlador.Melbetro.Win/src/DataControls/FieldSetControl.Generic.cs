/*
 * A typed wrapper over FieldSetControl for one IObject class T. The constructor passes typeof(T)
 * with the alignment and column count, and the IDataControl<T> members forward to the base generic
 * methods using T.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Win.DataControls
{
    public class FieldSetControl<T> : FieldSetControl, IDataControl<T> where T : class,IObject
    {
        public FieldSetControl(ReadAlignmentType readAlignment,int columnCount)
            : base(typeof(T), readAlignment, columnCount)
        {
             
        } 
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
            SetDataSource<T>(objList);
        } 
    }
}

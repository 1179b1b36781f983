/*
 * Shared types for the data controls: a record's edit state, the order in which fields are read,
 * and a callback that supplies a list.
 */
using System.Collections;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    public enum DataStateType
    {
        Normal = 0,
        New = 1,
        Update = 2
    }

    public enum ReadAlignmentType
    {
        None,
        LeftRight,
        TopBottom
    }

    public delegate IList GetDataSourceDelegate();
}

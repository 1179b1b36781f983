/*
 * Parameterless delegate that FieldSetControl hands to BeginInvoke to run its layout work on the
 * UI thread.
 */
using System.Windows.Forms;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{
    public partial class FieldSetControl
    {
        private delegate void VoidDelegate();
    }
}

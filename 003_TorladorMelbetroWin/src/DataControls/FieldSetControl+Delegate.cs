using System.Windows.Forms;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Facade;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Win.DataControls
{
    public partial class FieldSetControl
    {
        /// <summary>
        /// Used with BeginInvoke to run layout work back on the UI thread.
        /// </summary>
        private delegate void VoidDelegate();
    }
}

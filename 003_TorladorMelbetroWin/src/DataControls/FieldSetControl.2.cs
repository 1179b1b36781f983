using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
}

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.ORM;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
}

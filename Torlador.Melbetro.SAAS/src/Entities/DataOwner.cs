/*
 * Decides whether the bound controller may perform the requested CURD operations on a model type.
 * It reads the CURDAttribute markers on the model and uses the first one that applies to this
 * controller.
 */
using System;
using System.Linq;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Attributes;

namespace Torlador.Melbetro.SAAS.Entities
{
    internal class DataOwner : IDataOwner
    {
        private BaseController _controller;

        public long Id { get; private set; }

        public string Key { get; private set; } = "";

        public string Name { get; private set; } = "";

        public DataOwner(BaseController controller)
        {
            this._controller = controller;
        }

        public bool Check(Type modelType, ModelCURDFlag CURDFlag)
        {
            var attributes = modelType.GetCustomAttributes<CURDAttribute>(true);
            // A model with no CURDAttribute at all falls through to the final return true, which
            // allows every operation.
            if (attributes.Count() > 0)
            {
                CURDAttribute attr = null;
                foreach (var item in attributes)
                {
                    // Attributes flagged None never match and are skipped; attributes are tried in
                    // the order returned, and the first match wins.
                    if (item.CURDFlag == ModelCURDFlag.None) { continue; }
                    // A null ControllerType applies to any controller.
                    if (item.ControllerType == null)
                    {
                        attr = item;
                        break;
                    }
                    else if (item.ControllerType.IsInstanceOfType(this._controller))
                    {
                        // Inherited attributes also match subclasses of ControllerType; otherwise
                        // only the exact runtime type matches.
                        if (item.Inherited)
                        {
                            attr = item;
                            break;
                        }
                        else if (this._controller.GetType() == item.ControllerType)
                        {
                            attr = item;
                            break;
                        }
                    }
                }
                // The model has attributes but none applies to this controller, so access is
                // denied.
                if (attr == null) { return false; }

                // Every requested bit must be granted. For example, if the attribute grants 0b011
                // and 0b101 is requested, the AND gives 0b001, which is not 0b101, so the result
                // is false.
                return (attr.CURDFlag & CURDFlag) == CURDFlag;
            }
            return true;
        }

        public override string ToString()
        {
            return this._controller.GetType().FullName;
        }

    }
}

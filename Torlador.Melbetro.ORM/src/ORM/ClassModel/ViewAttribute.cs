/*
 * Abstract base for view attributes. It passes its arguments to TableAttribute with the object
 * type fixed to View and the delete type to Shift. Each subclass must supply ViewType.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class ViewAttribute : TableAttribute, IView
    {

        public abstract ViewType ViewType { get; protected set; }

        public ViewAttribute(string capiton, string name, string idField, string keyField, NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "") :
            base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix, DbObjectType.View, DeleteType.Shift)
        {

        }


    }


}

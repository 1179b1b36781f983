using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;


namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// View built as a union; ViewType is fixed to UnionView at construction.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class UnionViewAttribute : ViewAttribute, IUnionView
    {
        public override ViewType ViewType { get; protected set; } = ViewType.UnionView;

        public UnionViewAttribute(string capiton, string name, string idField, string keyField, NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
           : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {

        }

        // the form the Logger plug-in's (016) models use: id and key fields as TableAttribute takes them by default
        public UnionViewAttribute(string capiton, string name) : this(capiton, name, "id", "key") { }

        // the form the ClientLogger plug-in's (012) base model uses: title field and token prefix, names not obfuscated
        public UnionViewAttribute(string capiton, string name, string idField, string keyField, string titleField, string tokenPrefix)
            : this(capiton, name, idField, keyField, NameObfuscateType.None, titleField, tokenPrefix) { }



    }


}

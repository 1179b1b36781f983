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



    }


}

/*
 * A view attribute with no join or union behaviour of its own: it forwards every argument to
 * ViewAttribute. Its ViewType has no initializer, so it stays at the enum's default unless a
 * subclass sets it.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;


namespace Torlador.Melbetro.ORM.ClassModel
{
    public class SimpleViewAttribute : ViewAttribute
    {
        public override ViewType ViewType { get; protected set; }
        
        public SimpleViewAttribute(string capiton, string name, string idField, string keyField, NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
           : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {

        }


    }


}

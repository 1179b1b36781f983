using System;
using System.Security.Cryptography;
using System.Text;

namespace Torlador.Melbetro
{
    /// <summary>
    /// The GUID of a type, the key of the service registry, the type caches, AOP and the enum and result-code containers.
    /// Mono gives Guid.Empty for every type without a [Guid] attribute (.NET works one out from the type's name);
    /// there the key is made from the type's assembly-qualified name instead.
    /// </summary>
    public static class TypeGuidExtension
    {
        public static Guid TypeGuid(this Type type)
        {
            var guid = type.GUID;
            if (guid != Guid.Empty) return guid;
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(type.AssemblyQualifiedName ?? type.FullName ?? type.Name)));
        }
    }
}

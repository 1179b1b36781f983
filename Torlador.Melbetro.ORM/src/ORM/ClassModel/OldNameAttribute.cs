/*
 * Records a previous name for a class, property or field together with a version string; both are
 * plain settable strings.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class OldNameAttribute : Attribute
    {
        public string OldName { get; set; }

        public string Version { get; set; }


        public OldNameAttribute(string oldName, string version) {
            OldName = oldName;
            Version = version;
        }
    }
}

/*
 * Attribute for a class, property or field that records a previous name and a version string, both
 * stored exactly as passed.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
   [ AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class OldNameAtrribute : Attribute
    {
        public string OldName { get; set; }
        public string Version { get; set; }
        public OldNameAtrribute(string oldName, string version)
        {
            OldName = oldName;
            Version = version;
        }
    }
}

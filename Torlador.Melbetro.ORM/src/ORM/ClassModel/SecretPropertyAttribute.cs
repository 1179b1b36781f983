using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// Marks this property as a secret in the data layer
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SecretPropertyAttribute : Attribute
    {
        /// <summary>
        /// Private setters mean values come only from the constructor.
        /// </summary>
        public string Algorithm { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// Both arguments default to empty text, so a bare [SecretProperty] sets empty strings
        /// rather than null.
        /// </summary>
        public SecretPropertyAttribute(string algorithm = "", string password = "")
        {
            Algorithm = algorithm;
            Password = password;
        }
    }
}

/*
 * Describes how an action method's request body is encrypted: the service type that decrypts it,
 * the members holding the ciphertext and the RSA key, and the fields covered. ToJson exports these
 * settings as a JsonObject.
 */
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.WebApi
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class RequestEncryptAttribute : Attribute
    {
        public Type RequestDecryptService { get; private set; }

        public string EncryptMemberName { get; private set; } = "___data";

        public string RsaKeyMemberName { get; private set; } = "___rsa_key";

        public string[] EncryptedFields { get; private set; }

        /// <summary>
        /// Short form that keeps the default member names. For example, [RequestEncrypt(typeof(S),
        /// "a", "b")] gives fields {"a","b"} with "___data" and "___rsa_key".
        /// </summary>
        public RequestEncryptAttribute(Type requestDecryptService, params string[] encryptedFields)
            : this(requestDecryptService, "___data", "___rsa_key", encryptedFields)
        {
        }

        /// <summary>
        /// Assigns all four values and overrides the property initialisers, so these arguments
        /// replace the defaults.
        /// </summary>
        public RequestEncryptAttribute(Type requestDecryptService, string encryptMemberName,string rsaKeyName, string[] encryptedFields)
        {
            this.EncryptMemberName = encryptMemberName;
            this.RsaKeyMemberName = rsaKeyName;
            this.RequestDecryptService = requestDecryptService;
            this.EncryptedFields = encryptedFields;
        }

        /// <summary>
        /// Uses the lowercase keys "name", "fields" and "keyMember", which differ from
        /// ResponeEncryptAttribute.ToJson. Consumers must read the matching set.
        /// </summary>
        public JsonObject  ToJson()
        {
            JsonObject json = new JsonObject();
            json.Add("name", EncryptMemberName);
            json.Add("fields", EncryptedFields);
            json.Add("keyMember", RsaKeyMemberName);

            return json;
        }
    }
}

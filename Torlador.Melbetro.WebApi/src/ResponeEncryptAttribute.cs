/*
 * Describes how an action method's response is encrypted: the encrypting service type, the fields
 * covered, and the member names for the ciphertext and the RSA key. ToJson exports all of these as
 * a JsonObject.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System;

namespace Torlador.Melbetro.WebApi
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ResponeEncryptAttribute : Attribute
    {
        public Type ResponeEncryptService { get; private set; }

        public string EncryptMemberName { get; private set; } = "___data";

        public string RsaKeyMemberName { get; private set; } = "___rsa_key";

        public string[] EncryptedFields { get; private set; }

        /// <summary>
        /// Only the service type and the fields are set here. The member names therefore always
        /// keep "___data" and "___rsa_key", and a call without field names gives an empty array.
        /// </summary>
        public ResponeEncryptAttribute(Type responeEncryptService,params string[] encryptedFields)
        {
            this.ResponeEncryptService = responeEncryptService;
            this.EncryptedFields = encryptedFields;
        }

        /// <summary>
        /// Uses the keys "Name", "EncryptedFields" and "KeyMember", which differ from
        /// RequestEncryptAttribute.ToJson.
        /// </summary>
        public Torlador.Melbetro.Core.JsonObject ToJson()
        {
            Torlador.Melbetro.Core.JsonObject json = new Torlador.Melbetro.Core.JsonObject();
            json.Add("Name", EncryptMemberName);
            json.Add("EncryptedFields",EncryptedFields);
            json.Add("KeyMember", RsaKeyMemberName);

            return json;
        }
    }
}

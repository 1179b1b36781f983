/*
 * Keeps AES, HMAC-SHA256 and RSA key material per related object, named by an object type and an
 * optional object key. For each kind, Get returns the stored record, Generate returns a string,
 * and Abandone discards the key; for RSA that call is AbandoneKeyPair.
 */
namespace Torlador.Melbetro.Security;

public interface IDataSecurityService : Core.IService
{
    IDataAesKey GetAESKey(string relationObjectType, string relationObjectKey = "");
    string GenerateAESKey(string relationObjectType, string relationObjectKey = "");
    void AbandoneAESKey(string relationObjectType, string relationObjectKey = "");
    IDataHmacSHA256Key GetHmacSHA256Key(string relationObjectType, string relationObjectKey = "");
    string GenerateHmacSHA256Key(string relationObjectType, string relationObjectKey = "");
    void AbandoneHmacSHA256Key(string relationObjectType, string relationObjectKey = "");
    IDataRsaKeyPair GetRsaKeyPair(string relationObjectType, string relationObjectKey = "");
    string GenerateRASKeyPair(string relationObjectType, string relationObjectKey = "");
    void AbandoneKeyPair(string relationObjectType, string relationObjectKey = "");
}

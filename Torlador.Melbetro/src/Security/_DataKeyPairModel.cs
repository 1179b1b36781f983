/*
 * Records of a key tied to an object type and key: the AES and HMAC-SHA256 records hold one string
 * value, and the RSA record holds the full IRsaKeyPair.
 */
namespace Torlador.Melbetro.Security;

public interface IDataAesKey
{
    string ObjectTypeFullName { get; }
    string ObjectKey { get; }
    string KeyValue { get; }
}
public interface IDataHmacSHA256Key
{
    string ObjectTypeFullName { get; }
    string ObjectKey { get; }
    string KeyValue { get; }
}
public interface IDataRsaKeyPair : IRsaKeyPair
{
    string ObjectTypeFullName { get; }
    string ObjectKey { get; }
}

/*
 * Declares an IService contract for RSA key pairs looked up by request host address, host key or
 * plain key and split by ApiRsaKeyUsageType, with calls to save an uploaded public key, get an
 * encrypted public key and get or remove expired pairs.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Torlador.Melbetro.Security;

namespace Torlador.Melbetro.WebApi.Action
{
	public interface IApiRsaKeyPairService : Torlador.Melbetro.Core.IService
	{

		/// <summary>
		/// With only the host address given, the defaults ask for request usage, a PKCS8 private
		/// key, an SPKI public key and a 2048-bit size.
		/// </summary>
		IApiRsaKeyPair GetRsaKeyPair(string requestHostAddress, ApiRsaKeyUsageType usageType = ApiRsaKeyUsageType.ForRequest, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.PKCS8, PublicKeyFormat publicKeyFormat = PublicKeyFormat.SPKI, int keySize = 2048);


		IApiRsaKeyPair GetRsaKeyPairByKey(string key);
		/// <summary>
		/// 按主机、密钥类型获取密钥
		/// </summary>
		/// <param name="requestHostAddress">请求主机地址</param>
		/// <param name="hostKey">主机密钥标识</param>
		/// <param name="usageType">密钥用途类型</param>
		/// <returns>密钥对对象</returns>
		IApiRsaKeyPair GetRsaKeyPairByHostKey(string requestHostAddress, string hostKey, ApiRsaKeyUsageType usageType);
		IApiRsaKeyPair SaveUploadPublicKey(string requestHostAddress, string hostKey, string fileContent);

		string GetEncryptedPublicKey(string hostKey, IApiRsaKeyPair keyPair);

		IApiRsaKeyPair[] GetExpiredObjects(ApiRsaKeyUsageType usageType);
		int RemoveExpiredObjects(ApiRsaKeyUsageType usageType);


	}
}

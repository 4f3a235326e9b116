/*
 * Contract for the encryption manager: encrypt, decrypt and configure, all with strings.
 */
namespace Dorveren.Security.Cryptography
{
	public interface IEncryptionManager : IConfiguration
	{
		string Encrypt(string data);

		string Decrypt(string encryptedData);
	}
}

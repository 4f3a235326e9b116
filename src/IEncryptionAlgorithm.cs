/*
 * Contract for two-way string encryption that also accepts configuration text.
 */
namespace Dorveren.Security.Cryptography
{
	public interface IEncryptionAlgorithm : IConfiguration
	{
		string Encrypt(string data);

		string Decrypt(string encryptedData);
	}
}

/*
 * Contract for string hashing: produce a hash and check data against one.
 */
namespace Dorveren.Security.Cryptography
{
	public interface IHashAlgorithm : IConfiguration
	{
		string Generate(string data);

		bool Verify(string data, string hashedData);
	}
}

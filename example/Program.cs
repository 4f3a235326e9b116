/*
 * Joins the command-line arguments with spaces, prints the MD5 and SHA-1 hashes of the result,
 * then encrypts it with RSA and with TripleDES and prints each ciphertext next to its decryption.
 */
namespace Dorveren.Security.Cryptography.Example
{
	using System;
	using Dorveren.Security.Cryptography.EncryptionAlgorithms;
	using Dorveren.Security.Cryptography.HashAlgorithms;

	public static class Program
	{
		public static void Main(string[] args)
		{
			string text = string.Join(" ", args);

			Console.WriteLine("MD5:       " + new HashManager<Md5Hash>().Generate(text));
			Console.WriteLine("SHA-1:     " + new HashManager<SHA1Hash>().Generate(text));

			var rsa = new EncryptionManager<RSAEncryption>();
			string encrypted = rsa.Encrypt(text);
			Console.WriteLine("RSA:       " + encrypted);
			Console.WriteLine("decrypted: " + rsa.Decrypt(encrypted));

			var tripleDes = new EncryptionManager<TripleDESEncryption>();
			// Set on the manager's own algorithm, so Decrypt below reuses this seed.
			tripleDes.Algorithm.KeySeed = 20261213;
			encrypted = tripleDes.Encrypt(text);
			Console.WriteLine("TripleDES: " + encrypted);
			Console.WriteLine("decrypted: " + tripleDes.Decrypt(encrypted));
		}
	}
}

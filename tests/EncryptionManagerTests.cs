/*
 * Tests EncryptionManager: RSA as the default with built-in or configured keys, TripleDES seeds
 * and key prefixes, a handed-in algorithm, and the inputs it refuses.
 */
namespace Dorveren.Security.Cryptography.Tests
{
	using System;
	using System.Security.Cryptography;
	using Dorveren.Security.Cryptography.EncryptionAlgorithms;
	using Xunit;

	public class EncryptionManagerTests
	{
		/// <summary>
		/// Its length must stay between 65 and 96 characters for the three-block count asserted
		/// below.
		/// </summary>
		const string Text = "A text of more than thirty-two characters, so RSA splits it in three blocks.";
		// the smiley stands across RSA's 32-character block boundary
		const string NonAsciiText = "Grüße für 5 € und ein Lächeln: \U0001F600";

		/// <summary>
		/// No implementation is picked for this interface, so the Refusals test expects
		/// construction to fail.
		/// </summary>
		public interface IOtherEncryptionAlgorithm : IEncryptionAlgorithm
		{
		}

		#region RSA

		[Fact]
		public void RsaIsTheDefaultAndRoundTripsUnderTheBuiltInKey()
		{
			var manager = new EncryptionManager<IEncryptionAlgorithm>();
			string encrypted = manager.Encrypt(Text);

			Assert.StartsWith("encrypted:", encrypted);
			// Ciphertext blocks are joined by "|||", so three pieces mean three blocks.
			Assert.Equal(3, encrypted.Split(new[] { "|||" }, StringSplitOptions.None).Length);
			Assert.Equal(Text, manager.Decrypt(encrypted));
			// Input without the prefix comes back unchanged.
			Assert.Equal("not encrypted", manager.Decrypt("not encrypted"));
			Assert.Equal(NonAsciiText, manager.Decrypt(manager.Encrypt(NonAsciiText)));
		}

		[Fact]
		public void RsaUsesTheConfiguredKeyAndPrefix()
		{
			var manager = new EncryptionManager<RSAEncryption>();
			// ToXmlString(true) includes the private key, which Decrypt needs.
			manager.SetConfiguration("<settings>" + new RSACryptoServiceProvider(1024).ToXmlString(true) + "</settings>");
			manager.Algorithm.EncryptedPrefix = "secret:";
			string encrypted = manager.Encrypt(Text);

			Assert.StartsWith("secret:", encrypted);
			Assert.Equal(Text, manager.Decrypt(encrypted));

			var builtIn = new EncryptionManager<RSAEncryption>();
			builtIn.Algorithm.EncryptedPrefix = "secret:";
			// The prefix is set so Decrypt really tries the built-in key, which cannot read this
			// ciphertext.
			Assert.ThrowsAny<CryptographicException>(() => builtIn.Decrypt(encrypted));
		}

		#endregion

		#region TripleDES

		[Fact]
		public void TripleDesRoundTripsAndEachSeedGivesItsOwnCiphertext()
		{
			var manager = new EncryptionManager<TripleDESEncryption>();
			manager.Algorithm.KeySeed = 0;
			string encrypted = manager.Encrypt(Text);

			Assert.Equal(Text, manager.Decrypt(encrypted));
			Assert.Equal(NonAsciiText, manager.Decrypt(manager.Encrypt(NonAsciiText)));

			manager.Algorithm.KeySeed = 2048;
			// Same manager, new seed: the ciphertext changes, so the seed feeds into the key.
			Assert.NotEqual(encrypted, manager.Encrypt(Text));
		}

		[Fact]
		public void AManagerUsesTheAlgorithmHandedToIt()
		{
			var algorithm = new TripleDESEncryption();
			algorithm.KeySeed = 4711;
			algorithm.KeyPrefix = "MYPREFIX00";
			var manager = new EncryptionManager<IEncryptionAlgorithm>(algorithm);
			string encrypted = manager.Encrypt(Text);

			Assert.Equal(algorithm.Encrypt(Text), encrypted);
			// The key prefix also shapes the key: same seed, default prefix, other ciphertext.
			Assert.NotEqual(new TripleDESEncryption().Encrypt(Text, 4711), encrypted);
			Assert.Equal(Text, manager.Decrypt(encrypted));
		}

		#endregion

		[Fact]
		public void Refusals()
		{
			// Empty strings are refused with ArgumentNullException, as null would be.
			Assert.Throws<ArgumentNullException>(() => new EncryptionManager<RSAEncryption>().Decrypt(""));
			Assert.Throws<ArgumentNullException>(() => new EncryptionManager<RSAEncryption>().Algorithm.EncryptedPrefix = "");
			Assert.Throws<ArgumentNullException>(() => new EncryptionManager<IEncryptionAlgorithm>(null));

			// Assert.Throws matches the exact type, so this must be a plain Exception.
			var exception = Assert.Throws<Exception>(() => new EncryptionManager<IOtherEncryptionAlgorithm>());
			Assert.Contains(typeof(IEncryptionAlgorithm).FullName, exception.Message);
		}
	}
}

/*
 * Tests HashManager: MD5 output as upper-case hex, SHA-1 as the default with Base64 output,
 * verification against generated hashes, and refused inputs.
 */
namespace Dorveren.Security.Cryptography.Tests
{
	using System;
	using Dorveren.Security.Cryptography.HashAlgorithms;
	using Xunit;

	public class HashManagerTests
	{
		public interface IOtherHashAlgorithm : IHashAlgorithm
		{
		}

		[Fact]
		public void Md5GivesUpperCaseHexAndVerifies()
		{
			var manager = new HashManager<Md5Hash>();
			string hash = manager.Generate("abc");

			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", hash);
			Assert.True(manager.Verify("abc", hash));
			Assert.False(manager.Verify("abd", hash));
			// Non-ASCII input hashes without error; the expected value fixes the text encoding
			// used.
			Assert.Equal("49C5F675B49037B6044B803AC9D1A6D7", manager.Generate("Grüße"));
		}

		[Fact]
		public void Sha1IsTheDefaultAndHashesOnlyTheText()
		{
			var manager = new HashManager<IHashAlgorithm>();
			string hash = manager.Generate("abc");

			Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", hash);
			Assert.Equal(hash, new HashManager<SHA1Hash>().Generate("abc"));
			Assert.True(manager.Verify("abc", hash));
			// A trailing NUL changes the hash, so the text is not trimmed before hashing.
			Assert.False(manager.Verify("abc\0", hash));
		}

		[Fact]
		public void Refusals()
		{
			// An empty hash is refused as if it were null.
			Assert.Throws<ArgumentNullException>(() => new HashManager<Md5Hash>().Verify("abc", ""));

			var exception = Assert.Throws<Exception>(() => new HashManager<IOtherHashAlgorithm>());
			Assert.Contains(typeof(IHashAlgorithm).FullName, exception.Message);
		}
	}
}

/*
 * Hashes a string with SHA-1 and returns the 20-byte digest as Base64. Verify recomputes the hash
 * and compares the strings exactly, so a stored hash must be in the same Base64 form.
 */
namespace Dorveren.Security.Cryptography.HashAlgorithms
{
	using System;
	using System.Security.Cryptography;
	using System.IO;

	public class SHA1Hash : IHashAlgorithm
	{
		#region IHashAlgorithm members

		public string Generate(string data)
		{
			var buffer = ConvertToBytes(data);
			var sha1Provider = new SHA1CryptoServiceProvider();
			var hashedData = sha1Provider.ComputeHash(buffer);
			return Convert.ToBase64String(hashedData);
		}

		/// <summary>
		/// A StreamWriter built on a stream writes UTF-8 without a byte order mark, so these are
		/// plain UTF-8 bytes. Closing the writer flushes them, and ToArray still reads a closed
		/// MemoryStream.
		/// </summary>
		byte[] ConvertToBytes(string data)
		{
			MemoryStream stream = null;

			StreamWriter writer = null;
			try
			{
				stream = new MemoryStream();

				writer = new StreamWriter(stream);
				writer.Write(data);
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
				if (stream != null)
				{
					stream.Close();
				}
			}

			var buffer = new byte[0];
			if (stream != null)
			{
				buffer = stream.ToArray();
			}
			return buffer;
		}

		public bool Verify(string data, string hashedData)
		{
			if (string.IsNullOrEmpty(hashedData))
			{
				throw new ArgumentNullException("hashedData");
			}
			else
			{
				return (Generate(data) == hashedData);
			}
		}

		#endregion
		#region IConfiguration Members

		public void SetConfiguration(string configuration)
		{
		}

		#endregion
	}
}

/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 uppercase hex
 * characters. Verify recomputes the hash and compares ordinally, so lowercase hex never matches.
 * Configuration is ignored.
 */
namespace Dorveren.Security.Cryptography.HashAlgorithms
{
	using System;
	using System.Text;
	using System.Security.Cryptography;

	public class Md5Hash : IHashAlgorithm
	{
		#region IHashAlgorithm Members

		public string Generate(string data)
		{
			var md5Provider = new MD5CryptoServiceProvider();
			var buffer = Common.ConvertToBytes(data);
			var hash = md5Provider.ComputeHash(buffer);
			var sb = new StringBuilder();
			for(int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
			}
			return sb.ToString();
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

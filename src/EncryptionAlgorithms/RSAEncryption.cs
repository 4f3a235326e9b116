/*
 * Encrypts text with RSA-OAEP by cutting it into chunks of at most 32 UTF-16 characters,
 * encrypting each chunk's UTF-8 bytes on its own, Base64-encoding each result and joining the
 * pieces with "|||", optionally after a prefix. Decrypt reverses these steps: it strips the
 * prefix, splits on the delimiter, decrypts each piece and concatenates the text. Both directions
 * load the XML key held in _rsaKey, which SetConfiguration may replace. Each call creates a new
 * provider in the machine key store and clears it afterwards.
 */
namespace Dorveren.Security.Cryptography.EncryptionAlgorithms
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Security.Cryptography;
	using System.Collections.Generic;

	public class RSAEncryption : IEncryptionAlgorithm
	{
		#region Fields

		/// <summary>
		/// Chunk length counts UTF-16 characters, not bytes; the UTF-8 bytes of one chunk must fit
		/// in a single RSA-OAEP encryption under the loaded key.
		/// </summary>
		const int BlockSize = 32;
		/// <summary>
		/// A '|' character is not in the Base64 alphabet, so this separator cannot occur inside an
		/// encoded block.
		/// </summary>
		const string Delimeter = "|||";
		const string DefaultEncryptedPrefix = "encrypted:";

		/// <summary>
		/// The XML holds both public and private RSA parameters; Decrypt needs the private ones.
		/// </summary>
		string _rsaKey = "<RSAKeyValue><Modulus>0ii8tE2M4V2yumEUzgtFw0gNnTXZUBoQXa4joKFet5nqxmWHtdBRjhZj7Rzh+Y/L45EIRBd5e74kVYZ74KWAFMjDabO7v+1KUCItTwyaLo9AaUDEggMcQQAusdEBqKdE5zauiJNp6eFEhhE290P/Td/PUmErl4++PKkC+8sYeVs=</Modulus><Exponent>AQAB</Exponent><P>0joh2NSKCmHTv6iGY4+j54IzEiH74UHdpZAZ4A04BLZAuUo2Ya9tE3iezMZIuQu8re7UHK4IibueisqkLpNM0w==</P><Q>/+rRRVDJ5IbEn2a29OEDgryyA0KkKP037qcvMB/xDu2RSPPGWsqN2WGSoR4DtD4dk7jCQmS9yMGNAfx1BYesWQ==</Q><DP>ipNHPGbdl3pk2jF8ZKSKplBs2ccNAa8pK7mRVN9hzblVcM46iqnYfL1F8DXEOjZCaWTE7SLK/f9uwo5RK2JtgQ==</DP><DQ>TGJhDghcCkqzW0SELTkQHDCIDXMRnm5eCGx8KCgQgj0kVRr1xFma1xxJcK+NuXmkyFeoG7sH7mje1o3su7bQGQ==</DQ><InverseQ>Go1zYyqDv7AmL6UZJIf44zrE8TD6r+auJvCqc6jhC7Qbrll4QP3EP/1YyhrWl3/2unhLM14bny1fj0Rp4qKF9A==</InverseQ><D>zo+pwlJC+TPeOuC20To1LJbCgtXtrZSgp2NEs1pIvY80OiKK/AIwVsbdGq570Y4rqZXgmQS1rBGcps9TLN+efYUXBZlLywOxyiumf2IkOyf9UIpNaM7xm/83oyd89ZQGDNCJGnl9RNHJPT12QGJe4K//gARTnj1lmcq1daZQrdE=</D></RSAKeyValue>";
		string _encryptedPrefix = "";

		#endregion

		#region Constructors

		public RSAEncryption()
		{
		}

		#endregion
		#region Properties

		public string EncryptedPrefix
		{
			// The field starts as "" and the setter refuses empty values, so this fallback applies
			// only until a prefix is assigned.
			get
			{
				if (string.IsNullOrEmpty(this._encryptedPrefix))
				{
					this._encryptedPrefix = DefaultEncryptedPrefix;
				}
				return this._encryptedPrefix;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("EncryptedPrefix");
				}
				this._encryptedPrefix = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// For example, a 70-character string becomes chunks of 32, 32 and 6, giving "encrypted:"
		/// followed by three Base64 blocks separated by "|||". A null data argument throws at
		/// data.Length.
		/// </summary>
		public string Encrypt(string data, bool encryptedPrefix)
		{
			string block;
			IList<byte[]> blocks = new List<byte[]>();
			CspParameters cspParams = new CspParameters();
			cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParams);
			StringBuilder encryptedData = new StringBuilder();
			byte[] buffer;
			string encryptedBlock;
			bool delimeter = false;

			rsaProvider.FromXmlString(_rsaKey);

			while (data.Length > BlockSize)
			{
				// If character 31 is a high surrogate, the chunk takes only 31 characters so the
				// surrogate pair stays together; a lone surrogate would not survive UTF-8
				// encoding.
				block = data.Substring(0, char.IsHighSurrogate(data[BlockSize - 1]) ? BlockSize - 1 : BlockSize);
				data = data.Substring(block.Length);

				blocks.Add(Encoding.UTF8.GetBytes(block));
			}
			// The remainder is always added, even when empty, so an empty string still yields one
			// encrypted block.
			blocks.Add(Encoding.UTF8.GetBytes(data));

			if (encryptedPrefix)
			{
				encryptedData.Append(this.EncryptedPrefix);
			}

			foreach (byte[] b in blocks)
			{
				// The delimiter goes only between blocks, never before the first one or after the
				// last.
				if (delimeter)
				{
					encryptedData.Append(RSAEncryption.Delimeter);
				}
				else
				{
					delimeter = true;
				}

				// true selects OAEP padding, which is randomized, so encrypting the same text
				// twice gives different output.
				buffer = rsaProvider.Encrypt(b, true);
				encryptedBlock = Convert.ToBase64String(buffer);
				encryptedData.Append(encryptedBlock);
			}

			rsaProvider.Clear();
			rsaProvider = null;

			return encryptedData.ToString();
		}

		public string Decrypt(string encryptedData, bool encryptedPrefix)
		{
			// Null or empty input is returned unchanged, and so is input that lacks the prefix
			// when a prefix is required. Callers therefore get unmarked plaintext back as it is.
			if (encryptedData == null || encryptedData.Length == 0 || encryptedPrefix && !encryptedData.StartsWith(this.EncryptedPrefix))
			{
				return encryptedData;
			}

			string block;
			string encryptedBlock;
			byte[] encryptedBuffer;
			byte[] buffer;
			int delimeter;
			CspParameters cspParams = new CspParameters();
			cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParams);
			StringBuilder decryptedData = new StringBuilder();
			IList<string> encryptedBlocks = new List<string>();
			
			rsaProvider.FromXmlString(_rsaKey);

			// The prefix is removed whenever it is present, even when encryptedPrefix is false.
			if (encryptedData.StartsWith(this.EncryptedPrefix))
			{
				encryptedData = encryptedData.Substring(this.EncryptedPrefix.Length);
			}

			// Each pass cuts off the text before the next delimiter as one block, then drops that
			// block and the delimiter.
			delimeter = encryptedData.IndexOf(RSAEncryption.Delimeter);
			while (delimeter > -1)
			{
				encryptedBlock = encryptedData.Substring(0, delimeter);
				encryptedData = encryptedData.Substring(encryptedBlock.Length + RSAEncryption.Delimeter.Length);

				encryptedBlocks.Add(encryptedBlock);

				delimeter = encryptedData.IndexOf(RSAEncryption.Delimeter);
			}
			// The text after the last delimiter is the final block; an empty remainder, as left by
			// a trailing delimiter, is not added.
			if (encryptedData.Length > 0)
			{
				if (!encryptedData.Length.Equals(RSAEncryption.Delimeter))
				{
					encryptedBlocks.Add(encryptedData);
				}
			}

			// Chunks were cut on character boundaries, so decoding each block's UTF-8 bytes
			// separately rebuilds the original text. Bad Base64 throws FormatException.
			foreach (string eb in encryptedBlocks)
			{
				encryptedBuffer = Convert.FromBase64String(eb);
				buffer = rsaProvider.Decrypt(encryptedBuffer, true);
				block = Encoding.UTF8.GetString(buffer);
				decryptedData.Append(block);
			}
			
			rsaProvider.Clear();
			rsaProvider = null;

			return decryptedData.ToString();
		}

		#endregion

		#region IEncryptionAlgorithm Members

		/// <summary>
		/// The interface overloads always write and expect the prefix.
		/// </summary>
		public string Encrypt(string data)
		{
			return Encrypt(data, true);
		}

		public string Decrypt(string data)
		{
			return Decrypt(data, true);
		}

		#endregion

		#region IConfiguration Members

		/// <summary>
		/// Takes the first RSAKeyValue element anywhere in the XML as the new key. If the
		/// configuration is empty or has no such element, the key stays as it was. The new key is
		/// not checked until the next Encrypt or Decrypt calls FromXmlString.
		/// </summary>
		public void SetConfiguration(string configuration)
		{
			if (!string.IsNullOrEmpty(configuration))
			{
				StringReader stringReader = null;
				XmlReader xmlReader = null;
				try
				{
					stringReader = new StringReader(configuration);

					xmlReader = XmlReader.Create(stringReader);
					string rsaKey = "";
					while (xmlReader.Read())
					{
						if (xmlReader.Name == "RSAKeyValue" && xmlReader.NodeType.Equals(XmlNodeType.Element))
						{
							rsaKey = xmlReader.ReadOuterXml();
							break;
						}
					}
					if (!string.IsNullOrEmpty(rsaKey))
					{
						_rsaKey = rsaKey;
					}
				}
				finally
				{
					if (xmlReader != null)
					{
						xmlReader.Close();
					}
					if (stringReader != null)
					{
						stringReader.Dispose();
					}
				}
			}
		}

		#endregion
	}
}

/*
 * Encrypts text with Triple DES using the provider's default CBC mode and PKCS7 padding, deriving
 * both key and IV from a 32-bit seed. The 24-byte key is the KeyPrefix characters, then the seed's
 * four big-endian bytes, then the KeySuffix characters. The IV is a zero byte, the seed bytes and
 * three zero bytes. The ciphertext is returned as Base64. The interface methods use the KeySeed
 * property, while the overloads take a seed per call.
 */
namespace Dorveren.Security.Cryptography.EncryptionAlgorithms
{
	using System;
	using System.IO;
	using System.Text;
	using System.Security.Cryptography;

	public class TripleDESEncryption : IEncryptionAlgorithm
	{
		#region Fields

		string _keyPrefix = "PREFIX0000";
		string _keySuffix = "SUFFIX0000";
		uint _keySeed;

		#endregion

		#region Constructors

		public TripleDESEncryption()
		{
		}

		#endregion

		#region Properties

		public virtual uint KeySeed
		{
			get { return _keySeed; }
			set { _keySeed = value; }
		}

		public virtual string KeyPrefix
		{
			get { return _keyPrefix; }
			set { _keyPrefix = value; }
		}

		public virtual string KeySuffix
		{
			get { return _keySuffix; }
			set { _keySuffix = value; }
		}

		#endregion

		#region IEncryptionAlgorithm Members

		public string Encrypt(string data)
		{
			return Encrypt(data, KeySeed);
		}
		public string Decrypt(string data)
		{
			return Decrypt(data, KeySeed);
		}

		/// <summary>
		/// Stored only; encryption here never reads it.
		/// </summary>
		public string EncryptedPrefix
		{
			get;
			set;
		}
		#endregion

		#region IConfiguration Members

		public void SetConfiguration(string configuration)
		{
			// no implementation
		}

		#endregion

		#region Methods

		public string Encrypt(string data, uint keySeed)
		{
			byte[] desKey = GetKey(keySeed);
			byte[] desIV = GetIV(keySeed);
			byte[] input = Encoding.UTF8.GetBytes(data);

			byte[] resultByte = EncryptData(input, desKey, desIV);
			return ByteToString(resultByte);
		}

		public string Decrypt(string encryptedData, uint keySeed)
		{
			byte[] desKey = GetKey(keySeed);
			byte[] desIV = GetIV(keySeed);

			byte[] input = StringToByte(encryptedData);
			return Encoding.UTF8.GetString(DecryptData(input, desKey, desIV));
		}

		/// <summary>
		/// Close flushes the final padded block into the memory stream; calling ToArray before
		/// closing would lose it. MemoryStream.ToArray still works after the stream is closed.
		/// </summary>
		private byte[] EncryptData(byte[] input, byte[] desKey, byte[] desIV)
		{
			MemoryStream ms = new MemoryStream();
			TripleDESCryptoServiceProvider tDESProvider = new TripleDESCryptoServiceProvider();
			CryptoStream cs = new CryptoStream(ms, tDESProvider.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			cs.Close();

			return ms.ToArray();
		}

		/// <summary>
		/// Padding is checked and removed when the stream is closed, before the plaintext bytes are
		/// read out.
		/// </summary>
		private byte[] DecryptData(byte[] input, byte[] desKey, byte[] desIV)
		{
			MemoryStream ms = new MemoryStream();
			TripleDESCryptoServiceProvider tDESProvider = new TripleDESCryptoServiceProvider();
			CryptoStream cs = new CryptoStream(ms, tDESProvider.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			cs.Close();

			return ms.ToArray();
		}

		/// <summary>
		/// With the default 10-character prefix and suffix, the key is 10 + 4 + 10 = 24 bytes. A
		/// combined length over 20 overruns the array, and a shorter one leaves trailing zero
		/// bytes. Each char is cast to byte, which keeps only its low 8 bits.
		/// </summary>
		private byte[] GetKey(uint keySeed)
		{
			string prefix = this.KeyPrefix;
			string suffix = this.KeySuffix;
			byte[] result = new byte[24];
			for (int i = 0; i < prefix.Length; i++)
			{
				result[i] = (byte)prefix[i];
			}

			int j = prefix.Length;
			byte[] bytes = UintToByte(keySeed);
			for (int i = 0; i < 4; i++)
			{
				result[i + j] = bytes[i];
			}

			j += 4;
			for (int i = 0; i < suffix.Length; i++)
			{
				result[i + j] = (byte)suffix[i];
			}

			return result;
		}

		/// <summary>
		/// For example, seed 0x01020304 gives the IV 00 01 02 03 04 00 00 00.
		/// </summary>
		private byte[] GetIV(uint keySeed)
		{
			byte[] myIV = new byte[8];
			byte[] bytes = UintToByte(keySeed);
			int i = 0;

			myIV[0] = 0;

			for (i = 0; i < 4; ++i)
				myIV[(i + 1)] = bytes[i];

			for (i = 0; i < 3; ++i)
				myIV[(i + 5)] = 0;

			return myIV;
		}

		/// <summary>
		/// Writes big-endian: at i = 0 the lowest byte goes to bytes[3], so 0x01020304 becomes [1,
		/// 2, 3, 4].
		/// </summary>
		private byte[] UintToByte(uint u)
		{
			byte[] bytes = new byte[4];
			uint tmp;

			for (int i = 0; i < 4; ++i)
			{
				tmp = u;
				tmp >>= i * 8;
				tmp &= 0xFF;
				bytes[(3 - i)] = System.Convert.ToByte(tmp);
			}

			return bytes;
		}

		/// <summary>
		/// A null array yields null instead of an exception.
		/// </summary>
		string ByteToString(byte[] myByte)
		{
			try
			{
				return System.Convert.ToBase64String(myByte, 0, myByte.Length);
			}
			catch (System.ArgumentNullException)
			{
				return null;
			}
		}

		byte[] StringToByte(string myString)
		{
			try
			{
				return System.Convert.FromBase64String(myString);
			}
			catch (System.ArgumentNullException)
			{
				return null;
			}
		}
		#endregion
	}
}

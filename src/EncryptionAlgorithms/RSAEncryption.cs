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

		const int BlockSize = 32;
		const string Delimeter = "|||";
		const string DefaultEncryptedPrefix = "encrypted:";

		string _rsaKey = "<RSAKeyValue><Modulus>MODULUS_PLACEHOLDER</Modulus><Exponent>EXPONENT_PLACEHOLDER</Exponent><P>P_PLACEHOLDER</P><Q>Q_PLACEHOLDER</Q><DP>DP_PLACEHOLDER</DP><DQ>DQ_PLACEHOLDER</DQ><InverseQ>INVERSEQ_PLACEHOLDER</InverseQ><D>D_PLACEHOLDER</D></RSAKeyValue>";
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
				block = data.Substring(0, BlockSize);
				data = data.Substring(BlockSize);

				blocks.Add(Encoding.ASCII.GetBytes(block));
			}
			blocks.Add(Encoding.ASCII.GetBytes(data));

			if (encryptedPrefix)
			{
				encryptedData.Append(this.EncryptedPrefix);
			}

			foreach (byte[] b in blocks)
			{
				if (delimeter)
				{
					encryptedData.Append(RSAEncryption.Delimeter);
				}
				else
				{
					delimeter = true;
				}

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

			if (encryptedData.StartsWith(this.EncryptedPrefix))
			{
				encryptedData = encryptedData.Substring(this.EncryptedPrefix.Length);
			}

			delimeter = encryptedData.IndexOf(RSAEncryption.Delimeter);
			while (delimeter > -1)
			{
				encryptedBlock = encryptedData.Substring(0, delimeter);
				encryptedData = encryptedData.Substring(encryptedBlock.Length + RSAEncryption.Delimeter.Length);

				encryptedBlocks.Add(encryptedBlock);

				delimeter = encryptedData.IndexOf(RSAEncryption.Delimeter);
			}
			if (encryptedData.Length > 0)
			{
				if (!encryptedData.Length.Equals(RSAEncryption.Delimeter))
				{
					encryptedBlocks.Add(encryptedData);
				}
			}

			foreach (string eb in encryptedBlocks)
			{
				encryptedBuffer = Convert.FromBase64String(eb);
				buffer = rsaProvider.Decrypt(encryptedBuffer, true);
				block = Encoding.ASCII.GetString(buffer);
				decryptedData.Append(block);
			}
			
			rsaProvider.Clear();
			rsaProvider = null;

			return decryptedData.ToString();
		}

		#endregion

		#region IEncryptionAlgorithm Members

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
					string s = "";
					while (xmlReader.Read())
					{
						if (xmlReader.Name == "RSAKeyValue" && xmlReader.NodeType.Equals(XmlNodeType.Element))
						{
							s = xmlReader.ReadOuterXml();
							break;
						}
					}
					if (!string.IsNullOrEmpty(s))
					{
						_rsaKey = s;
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

/*
 * Wraps one encryption algorithm and forwards encryption, decryption and configuration to it. The
 * parameterless constructor builds the algorithm from T. A class is created through its
 * parameterless constructor, the IEncryptionAlgorithm interface itself falls back to
 * RSAEncryption, and any other type throws. The second constructor takes a ready instance instead.
 */
namespace Dorveren.Security.Cryptography
{
	using System;
	using Dorveren.Security.Cryptography.EncryptionAlgorithms;

	public class EncryptionManager<T> : IEncryptionManager where T : IEncryptionAlgorithm
	{
		private IEncryptionAlgorithm _algorithm;

		public EncryptionManager()
		{
			Type type = typeof(T);
			Type interfaceType = typeof(IEncryptionAlgorithm);
			if (type.IsClass)
			{
				_algorithm = Activator.CreateInstance<T>();
				return;
			}
			else if (type.IsInterface && type.FullName == interfaceType.FullName)
			{
				_algorithm = new RSAEncryption();
				return;
			}
			else
			{
				throw new Exception(
						string.Format(
								"Only '{0}' interface and classes which implement this interface are allowed.",
								interfaceType.FullName));
			}
		}

		/// <summary>
		/// Define the algorithm to use in inversion of control mode.
		/// </summary>
		/// <param name="algorithm">Uses this algorithm object insteadof the internal algoritm object.</param>
		public EncryptionManager(IEncryptionAlgorithm algorithm)
		{
			if (algorithm == null)
			{
				throw new ArgumentNullException("algorithm");
			}

			this._algorithm = algorithm;
		}

		/// <summary>
		/// The cast throws InvalidCastException when the instance passed in the constructor is not
		/// a T.
		/// </summary>
		public T Algorithm
		{
			get { return (T)_algorithm; }
		}

		#region IEncryptionManager Members

		public string Encrypt(string data)
		{
			return _algorithm.Encrypt(data);
		}

		/// <summary>
		/// Empty input is rejected here, so the RSA pass-through for empty strings is never reached
		/// through the manager.
		/// </summary>
		public string Decrypt(string encryptedData)
		{
			if (string.IsNullOrEmpty(encryptedData))
			{
				throw new ArgumentNullException("encryptedData");
			}

			return _algorithm.Decrypt(encryptedData);
		}
		#endregion
		#region IConfiguration Members

		public void SetConfiguration(string configuration)
		{
			_algorithm.SetConfiguration(configuration);
		}

		#endregion
	}
}

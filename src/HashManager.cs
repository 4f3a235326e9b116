/*
 * Wraps one hash algorithm and forwards generation, verification and configuration to it. A class
 * T is created through its parameterless constructor, the IHashAlgorithm interface itself falls
 * back to SHA1Hash, and any other type throws. Verify rejects an empty hash before delegating.
 */
namespace Dorveren.Security.Cryptography
{
	using System;
	using Dorveren.Security.Cryptography.HashAlgorithms;

	public class HashManager<T> : IConfiguration where T : IHashAlgorithm
	{
		private IHashAlgorithm _algorithm;

		public HashManager()
		{
			Type type = typeof(T);
			Type interfaceType = typeof (IHashAlgorithm);
			if (type.IsClass)
			{
				_algorithm = Activator.CreateInstance<T>();
				return;
			}
			else if (type.IsInterface && type.FullName == interfaceType.FullName)
			{
				_algorithm = new SHA1Hash();
				return;
			}
			else
			{
				throw new Exception(
						String.Format(
								"Only '{0}' interface and classes which implement this interface are allowed.",
								interfaceType.FullName));
			}
		}

		public string Generate(string data)
		{
			return _algorithm.Generate(data);
		}

		public bool Verify(string data, string hashedData)
		{
			if (string.IsNullOrEmpty(hashedData))
			{
				throw new ArgumentNullException("hashedData");
			}
			else
			{
				return _algorithm.Verify(data, hashedData);
			}
		}

		/// <summary>
		/// Returns the wrapped algorithm cast to T; when T is the interface, this is the SHA1Hash
		/// instance.
		/// </summary>
		public T Algorithm
		{
			get { return (T)_algorithm; }
		}

		#region IConfiguration Members

		public void SetConfiguration(string configuration)
		{
			_algorithm.SetConfiguration(configuration);
		}

		#endregion
	}
}

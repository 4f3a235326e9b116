/*
 * Converts a string to its UTF-8 bytes; Md5Hash hashes these bytes.
 */
namespace Dorveren.Security.Cryptography
{
	public static class Common
	{
		public static byte[] ConvertToBytes(string data)
		{
			var encoding = new System.Text.UTF8Encoding();
			return encoding.GetBytes(data);
		}
	}
}

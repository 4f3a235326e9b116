/*
 * Contract for objects that accept configuration text in a format each implementer defines.
 */
namespace Dorveren.Security.Cryptography
{
	public interface IConfiguration
	{
		void SetConfiguration(string configuration);
	}
}

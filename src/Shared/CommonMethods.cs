/*
 * Declares a public class with no members, so it holds no state.
 */
namespace Bralerio.Shared.VMGold.Common
{
	public class CommonMethods
	{
	}
}

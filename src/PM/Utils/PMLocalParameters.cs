/*
 * Holds a single string constant whose value equals its identifier.
 */
namespace PM.Utils
{
	public class PMLocalParameters 
	{
		public const string DEBUG_LIMIT = "DEBUG_LIMIT";
	}
}

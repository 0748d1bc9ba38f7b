/*
 * Holds one string constant whose value equals its own identifier.
 */
namespace PM.Utils
{
	public class PMPlistKeys 
	{
		public const string PM_LOG_LEVEL = "PM_LOG_LEVEL";
	}
}

/*
 * Holds two string constants, each with a value identical to its name.
 */
namespace PM.Utils
{
	public class PMPrefsKeys 
	{
		public const string PM_NEW_START_CNF_FOR_TEST = "PM_NEW_START_CNF_FOR_TEST";
		public const string PM_NEW_SINGLE_START_CNF_FOR_TEST = "PM_NEW_SINGLE_START_CNF_FOR_TEST";
	}
}

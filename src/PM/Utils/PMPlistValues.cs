/*
 * Holds two string constants spelling TRUE and FALSE in upper case.
 */
namespace PM.Utils
{
	public class PMPlistValues 
	{
		public const string TRUE = "TRUE";
		public const string FALSE = "FALSE";
	}
}

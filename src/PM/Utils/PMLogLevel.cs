// PMLogger's levels, lowest first: a message prints when its level is at or above PMLogger.LogLevel.
namespace PM.Utils
{
	public enum PMLogLevel
	{
		VERYLOW,
		LOW,
		NORMAL,
		HIGH,
		HIGHEST
	}
}

/// <summary>
/// Integer constants ranking Android log levels from VERBOSE, 0, to ERROR, 3.
/// </summary>
public class AndroidLogLevel  {
	public const int VERBOSE = 0;
	public const int INFO = 1;
	public const int WARNING = 2;
	public const int ERROR = 3;
}

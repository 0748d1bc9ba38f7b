public class PMVersion
{
    public const string Version = "2.60.0";
    #if UNITY_EDITOR || PM_DEV
    public const bool IsDevelopment = true;
    #else
    public const bool IsDevelopment = false;
    #endif
}

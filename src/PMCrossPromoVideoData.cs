// One video of a promoted app: its chance (0..1), URL, length and the second from which it may be closed.
public class PMCrossPromoVideoData
{
    public float chance;
    public string videoURL;
    public int videoDuration;
    public int videoExitTime;
}

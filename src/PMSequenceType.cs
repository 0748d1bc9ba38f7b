// The kind of ads an AdSequenceReader's sequence orders.
public enum PMSequenceType
{
    interstitial,
    video,
    banner
}

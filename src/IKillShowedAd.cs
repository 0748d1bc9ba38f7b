// A provider whose ad on screen can be closed from code.
public interface IKillShowedAd
{
    void KillShowedAd();
}

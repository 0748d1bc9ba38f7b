// Which way a SlideListPMGUI lays out its elements along its axis; the value is the sign.
public enum DirectionPMGUI
{
    Forward = 1,
    Backward = -1
}

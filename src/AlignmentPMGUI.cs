// The axis a SlideListPMGUI scrolls along; the value is the Vector2/Vector3 index of that axis.
public enum AlignmentPMGUI
{
    Horizontal = 0,
    Vertical = 1
}

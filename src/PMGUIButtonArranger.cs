using UnityEngine;

/// <summary>
/// Lays IMGUI buttons out in rows of equal slots across the screen width, from a start height
/// downwards. Sizes are screen ratios. FirstButton starts a new layout; NextButton takes the next
/// slot, and the first NextButton of a new frame starts over, so a caller that never calls
/// FirstButton still lays out from the first slot every frame.
/// </summary>
public class PMGUIButtonArranger
{
    private int buttonsInRow;
    private float buttonHeightRatio;
    private float startHeightRatio;

    private int nextSlot;
    private int frame = -1;

    public PMGUIButtonArranger(int buttonsInRow, float buttonHeightRatio, float startHeightRatio)
    {
        SetParameters(buttonsInRow, buttonHeightRatio, startHeightRatio);
    }

    public void SetParameters(int buttonsInRow, float buttonHeightRatio, float startHeightRatio)
    {
        this.buttonsInRow = Mathf.Max(1, buttonsInRow);
        this.buttonHeightRatio = buttonHeightRatio;
        this.startHeightRatio = startHeightRatio;
    }

    public Rect FirstButton()
    {
        frame = Time.frameCount;
        nextSlot = 0;
        return NextButton();
    }

    public Rect NextButton()
    {
        Vector2 pos = GetNextPosRatio();
        nextSlot++;
        return new Rect(pos.x * Screen.width, pos.y * Screen.height,
            Screen.width / (float)buttonsInRow, buttonHeightRatio * Screen.height);
    }

    /// <summary>
    /// Top-left corner of the next slot as screen ratios, without taking it. Example: 6 in a row,
    /// height 0.075 from 0.7: the 8th slot is at (1/6, 0.775).
    /// </summary>
    public Vector2 GetNextPosRatio()
    {
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            nextSlot = 0;
        }
        return new Vector2((nextSlot % buttonsInRow) / (float)buttonsInRow,
            startHeightRatio + (nextSlot / buttonsInRow) * buttonHeightRatio);
    }
}

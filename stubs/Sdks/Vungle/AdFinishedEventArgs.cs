// Stand-in note: the Vungle Unity SDK's type (the event args of Vungle.onAdFinishedEvent), moved unchanged out of src/AdSequenceReader.cs.
using System;

public class AdFinishedEventArgs : EventArgs
{
    /// <summary>
    /// Gets a value indicating whether the call to action (CTA) button was clicked.
    /// </summary>
    public bool WasCallToActionClicked { get; set; }

    /// <summary>
    /// Gets a value indicating whether the ad was fully watched from beginning to end.
    /// </summary>
    public bool IsCompletedView { get; set; }

    /// <summary>
    /// Gets the number of seconds that the player viewed the ad.
    /// </summary>
    public double TimeWatched { get; set; }

    /// <summary>
    /// Gets the total duration of the ad in seconds.
    /// </summary>
    public double TotalDuration { get; set; }
}

/*
 * Turns callbacks for tag load success, load failure and display success into events. Each event
 * carries the placement string, and each callback writes a log line first when PMLogger.DEBUG is
 * set.
 */
using UnityEngine;

public class PMTagsManager : MonoBehaviour {

    public event AdActionString PMTagsLoadSuccesEvent;
    public event AdActionString PMTagsLoadFailEvent;
    public event AdActionString PMTagsDisplayDidSucceddEvent;

    public void TagLoadDidSucceed(string placement)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMTagsManager : TagLoadDidSucceed : " + placement);
        }

        // Raising an event with no subscribers would throw, so each callback checks for null
        // first.
        if (this.PMTagsLoadSuccesEvent != null)
        {
            this.PMTagsLoadSuccesEvent(placement);
        }
    }

    public void LoadTagDidFail(string placement)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMTagsManager : LoadTagDidFail : " + placement);
        }

        if (this.PMTagsLoadFailEvent != null)
        {
            this.PMTagsLoadFailEvent(placement);
        }
    }

    public void TagDisplayDidSuccedd(string placement)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMTagsManager : TagDisplayDidSuccedd : " + placement);
        }

        if (this.PMTagsDisplayDidSucceddEvent != null)
        {
            this.PMTagsDisplayDidSucceddEvent(placement);
        }
    }
}

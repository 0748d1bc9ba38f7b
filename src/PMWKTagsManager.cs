/*
 * Receives tag load-success, load-failure and display-success calls and forwards the placement
 * string to subscribers through one event for each. Each method first logs the call when
 * PMLogger.DEBUG is set.
 */
using UnityEngine;
using PM.Utils;

public class PMWKTagsManager : MonoBehaviour
{
    public event AdActionString PMWKTagsLoadSuccesEvent;
    public event AdActionString PMWKTagsLoadFailEvent;
    public event AdActionString PMWKTagsDisplayDidSucceddEvent;

    public void TagLoadDidSucceed(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log ("PMWKTagsManager : TagLoadDidSucceed : " + placement);
        }
        // Raising an event with no subscribers would throw NullReferenceException, so it is raised
        // only when handlers exist.
        if (PMWKTagsLoadSuccesEvent != null) {
            PMWKTagsLoadSuccesEvent(placement);
        }
    }

    public void LoadTagDidFail(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log ("PMWKTagsManager : LoadTagDidFail : " + placement);
        }
        if (PMWKTagsLoadFailEvent != null) {
            PMWKTagsLoadFailEvent(placement);
        }
    }

    public void TagDisplayDidSuccedd(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log ("PMWKTagsManager : TagDisplayDidSuccedd : " + placement);
        }
        if (PMWKTagsDisplayDidSucceddEvent != null) {
            PMWKTagsDisplayDidSucceddEvent(placement);
        }
    }
}

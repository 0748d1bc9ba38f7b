/*
 * Parses a ';'-separated sequence of ad tags into an ordered list of Ad objects and hands them out
 * in turn. LoadAdSequence builds adQueue, collecting zero-priority ads from the front of the
 * sequence into forcePriorities. SortByPriorities reorders adQueue as forced ads first, then
 * positive priorities ascending, then the rest. GetNextAd picks the first ad whose limit is not
 * reached, moves it to the back and marks the order for resorting. A repeated SortByPriorities
 * does nothing until GetNextAd is called again.
 */
using MelveTia;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AdSequenceReader
{
    #region Variables

    public static HashSet<string> usedTags = new HashSet<string>();
    /// <summary>
    /// adQueue is the list handed out in order. forcePriorities keeps the zero-priority ads met
    /// before any other priority, so SortByPriorities can put them back at the front.
    /// </summary>
    protected List<Ad> adQueue = null, forcePriorities = null;
    /// <summary>
    /// Set when any parsed ad has a positive or zero priority; while false, SortByPriorities leaves
    /// the order alone.
    /// </summary>
    protected bool havePriorities = false;
    protected int impressionCounter = 0;
    protected PMSequenceType sequenceType;
    protected string variant;
    /// <summary>
    /// Cleared when SortByPriorities reorders and set again by GetNextAd.
    /// </summary>
    protected bool prioritiesMayChange = true;


    #endregion

    public string Variant { get { return variant; } }
    public PMSequenceType SequenceType { get { return sequenceType; } }
    public int ImpressionCounter
    {
        get { return impressionCounter; }
        set { impressionCounter = value; }
    }

    public int Count
    {
        get
        {
            if (adQueue == null) return 0;
            return adQueue.Count;
        }
    }

    public Ad this[int i] { get { return adQueue[i]; } }

    #region Load and Get next

    /// <summary>
    /// Each token is a tag or count-tag, so "2-B" adds two B ads; a token with more than one '-' or
    /// an unparsable count is skipped. For "A;2-B;C", where A and C have priority 0 and B has
    /// priority 1, adQueue becomes A,B,B, A also goes into forcePriorities, and C is dropped.
    /// </summary>
    public virtual void LoadAdSequence(string sequence, string variant, PMSequenceType sequenceType)
    {
        this.variant = variant;
        this.sequenceType = sequenceType;

        string[] subsequence = sequence.Split(';');
        // adQueue, forcePriorities and havePriorities are all rebuilt here.
        adQueue = new List<Ad>();
        forcePriorities = null;
        havePriorities = false;

        bool isPrioritizedSequence = true;

        if (subsequence.Length > 0)
            for (int i = 0; i != subsequence.Length; i++)
            {
                string providerTag = subsequence[i];
                if (providerTag != null && providerTag != string.Empty)
                {
                    string[] sequenceParams = providerTag.Split('-');
                    if (sequenceParams.Length == 0 || sequenceParams.Length > 2)
                        continue;

                    if (sequenceParams.Length == 1)
                    {
                        Ad ad = new Ad(sequenceParams[0], this);
                        if (ad.Priority > 0)
                            havePriorities = true;

                        if (ad.Priority == 0)
                        {
                            // Once an ad with a non-zero priority has been seen, later
                            // zero-priority ads are skipped entirely.
                            if (!isPrioritizedSequence)
                                continue;
                            if (forcePriorities == null)
                                forcePriorities = new List<Ad>();
                            forcePriorities.Add(ad);
                            havePriorities = true;
                        }
                        else
                        {
                            isPrioritizedSequence = false;
                        }

                        adQueue.Enqueue(ad);
                    }
                    else
                    {
                        int count = 0;
                        // A count of zero or less adds nothing.
                        if (int.TryParse(sequenceParams[0], out count))
                        {
                            for (int j = 0; j < count; j++)
                            {
                                Ad ad = new Ad(sequenceParams[1], this);
                                if (ad.Priority > 0)
                                    havePriorities = true;

                                if (ad.Priority == 0)
                                {
                                    if (isPrioritizedSequence)
                                    {
                                        if (forcePriorities == null)
                                            forcePriorities = new List<Ad>();
                                        forcePriorities.Add(ad);
                                        havePriorities = true;
                                        adQueue.Enqueue(ad);
                                    }
                                }
                                else
                                {
                                    isPrioritizedSequence = false;
                                    adQueue.Enqueue(ad);
                                }
                            }
                        }
                    }
                }
            }

        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("Sequence " + sequence + " is splitted to " + adQueue.Count + " parts");
        }

    }

    /// <summary>
    /// Ads with LimitReached are moved to the back one at a time. The chosen ad is moved back as
    /// well, so the following call starts at the ad after it.
    /// </summary>
    public virtual Ad GetNextAd()
    {
        prioritiesMayChange = true;
        if (adQueue.Count == 0) return new Ad(string.Empty);

        int skipIndex = 0;
        while (adQueue.Peek().LimitReached())
        {
            // With N ads all at their limit, this trips after N+1 moves, e.g. 3 moves for 2 ads,
            // and returns a fresh Ad named "Empty" instead of one from the list.
            if (skipIndex > adQueue.Count)
                return new Ad("Empty");

            Ad item = adQueue.Dequeue();
            adQueue.Enqueue(item);
            skipIndex++;
        }

        Ad currentItem = adQueue.Dequeue();
        adQueue.Enqueue(currentItem);
        return currentItem;
    }

    /// <summary>
    /// Returns the head without moving it or checking LimitReached, so it can differ from what
    /// GetNextAd returns.
    /// </summary>
    public virtual Ad PeekNextAd()
    {
        if (adQueue.Count == 0) return new Ad(string.Empty);
        return adQueue.Peek();
    }

    /// <summary>
    /// Positive-priority ads go into a sorted list, and zero-priority ads are removed because
    /// forcePriorities restores them. Ads at -2 are removed from both lists, and all other ads stay
    /// in place. The result is forcePriorities, then the sorted list, then the rest: F(0),3,-1,1
    /// becomes F,1,3,-1.
    /// </summary>
    public virtual void SortByPriorities()
    {
        if (prioritiesMayChange && havePriorities)
        {
            List<Ad> list = new List<Ad>();
            // i advances only when an ad stays, because each RemoveAt shifts the next ad into
            // position i.
            for (int i = 0; i < adQueue.Count; )
            {
                if (adQueue[i].Priority > 0)
                {
                    Ad ad = adQueue[i];
                    adQueue.RemoveAt(i);
                    PutToListByPriority(list, ad);
                }
                else
                {
                    if (adQueue[i].Priority == 0)
                    {
                        adQueue.RemoveAt(i);
                    }
                    else
                    {
                        if (adQueue[i].Priority == -2)
                        {
                            for (int j = 0; forcePriorities != null && j != forcePriorities.Count; j++)
                            {
                                if (forcePriorities[j] == adQueue[i])
                                {
                                    forcePriorities.RemoveAt(j);
                                    break;
                                }
                            }
                            adQueue.RemoveAt(i);
                        }
                        else
                            i++;
                    }
                }
            }

            if (forcePriorities != null)
            {
                for (int i = 0; i != forcePriorities.Count; i++)
                    adQueue.Insert(i, forcePriorities[i]);
                for (int i = 0; i != list.Count; i++)
                    adQueue.Insert(i + forcePriorities.Count, list[i]);
            }
            else
            {
                for (int i = 0; i != list.Count; i++)
                    adQueue.Insert(i, list[i]);
            }

            prioritiesMayChange = false;
        }
    }

    /// <summary>
    /// Inserts before the first strictly higher priority, so equal priorities keep their arrival
    /// order: into 1,3 a 2 goes between them, and a second 3 goes after the existing 3.
    /// </summary>
    private void PutToListByPriority(List<Ad> list, Ad ad)
    {
        for (int i = 0; i != list.Count; i++)
            if (list[i].Priority > ad.Priority)
            {
                list.Insert(i, ad);
                return;
            }
        list.Add(ad);
    }

    #endregion

    /// <summary>
    /// Joins the names with ';' and no counts, so an ad loaded from "2-B" appears twice instead of
    /// in count form.
    /// </summary>
    public override string ToString()
    {
        string s = string.Empty;
        for (int i = 0; i != adQueue.Count; i++)
        {
            if (i == 0)
                s += adQueue[i].Name;
            else
                s += ";" + adQueue[i].Name;
        }
        return s;
    }
}

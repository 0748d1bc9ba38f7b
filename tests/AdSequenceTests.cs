/*
 * Checks the order in which AdSequenceReader hands out networks for a sequence string: ';'
 * separates entries, 'N-' repeats an entry, '#' sets a priority that SortByPriorities sorts by,
 * and '*' caps how often an entry is used. Each test loads one string and draws ads through Next,
 * which reports every drawn ad as shown, so counts and positions move on between draws.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The ad mediation: the plugin manager picks the next network from a sequence string.
public class AdSequenceTests
{
    public AdSequenceTests()
    {
        // Each test gets a fresh random temporary data folder, so whatever the reader saves starts
        // empty.
        Application.Configure(Path.Combine(Path.GetTempPath(), "adseq-" + Path.GetRandomFileName()), "1.0", "com.test.game", "test");
    }

    static List<string> Next(AdSequenceReader reader, int count)
    {
        var names = new List<string>();
        for (int i = 0; i < count; i++)
        {
            Ad ad = reader.GetNextAd();
            names.Add(ad.Name);
            // Every draw is reported as shown before the next one, as the '*' limit tests need.
            ad.AdShowed();
        }
        return names;
    }

    [Fact]
    public void NetworksComeRoundInTheSequenceOrderWithRepeats()
    {
        var reader = new AdSequenceReader();
        reader.LoadAdSequence("AC;2-AL;VU", "MENU", PMSequenceType.video);
        // '2-AL' yields AL twice, and after VU the reader wraps round to AC again.
        Assert.Equal(new[] { "AC", "AL", "AL", "VU", "AC" }, Next(reader, 5));
    }

    [Fact]
    public void PrioritiesSortTheQueueAndAForcedAdIsShownOnceFirst()
    {
        var reader = new AdSequenceReader();
        reader.LoadAdSequence("FB#0;VU#2;AC#1;AL", "GAME", PMSequenceType.video);
        reader.SortByPriorities();
        // Entries without a '#' sort after those with one.
        Assert.Equal("FB;AC;VU;AL", reader.ToString());
        Assert.Equal(new[] { "FB" }, Next(reader, 1));
        reader.SortByPriorities();
        // After FB has been shown once, it is no longer in the queue.
        Assert.Equal("AC;VU;AL", reader.ToString());
    }

    [Fact]
    public void ANetworkAtItsDailyLimitIsSkipped()
    {
        var reader = new AdSequenceReader();
        reader.LoadAdSequence("AC*1;AL", "MENU", PMSequenceType.video);
        Assert.Equal(new[] { "AC", "AL", "AL" }, Next(reader, 3));
    }

    [Fact]
    public void EveryNetworkAtItsLimitGivesEmpty()
    {
        var reader = new AdSequenceReader();
        reader.LoadAdSequence("AC*1", "MENU", PMSequenceType.video);
        // Once AC's single use is spent, the reader returns an ad named "Empty" rather than null.
        Assert.Equal(new[] { "AC", "Empty" }, Next(reader, 2));
    }
}

/*
 * Counts plays and skips per song; the negated CompareTo sorts the most played first, so 5 plays
 * comes before 2.
 */
using System;

public class SongStats : IComparable
{
    public string SongFilename = string.Empty;
    public int PlayCount;
    public int SkipCount;

    public int CompareTo(object obj)
    {
        return -1 * PlayCount.CompareTo(((SongStats)obj).PlayCount);
    }
}

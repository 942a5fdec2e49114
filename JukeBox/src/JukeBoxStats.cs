/*
 * Keeps running tallies of songs played, randomly picked songs, bad songs and total play time as
 * public fields that callers update directly.
 */
using System;
using UnityEngine;



//-------------------------------------------------------------
// Statistics about the songs played by the jukebox
//-------------------------------------------------------------
public class JukeBoxStats
{
    public int SongsPlayed;
    public int RandomSongsPlayed;
    public int BadSongs;
    public TimeSpan PlayTime = TimeSpan.Zero;

    public JukeBoxStats() { }

    //-------------------------------------------------------------
    // Clear the static jukebox stats
    //-------------------------------------------------------------
    public void Clear()
    {
        // Returns every tally to the value a newly built instance starts with, so one object can
        // be reused across sessions.
        SongsPlayed = 0;
        RandomSongsPlayed = 0;
        BadSongs = 0;
        PlayTime = TimeSpan.Zero;
    }
}

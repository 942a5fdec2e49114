/*
 * Drives the jukebox end to end through the Jukebox helper. Each test builds a fresh music folder
 * of generated MP3s and starts the program with settings text, plus any extra named files. It then
 * presses keys and checks the screen lines, the text files the program writes, or the filtered
 * album list. Filter calls the album panel's FilterList and reads names back from
 * ApplicationSettings.FilteredAlbumList, so it only works after Jukebox.Start has loaded albums.
 * Values such as "Album #" are read as the screen line just after their label.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the jobs rest on: filters, digit entry, song length limits, the bad list, the settings,
/// key and play-list files.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Returns matching album names in list order. An empty argument leaves that field out of the
    /// filter, which is why four empty strings bring back every album.
    /// </summary>
    private static List<string> Filter(string p_song, string p_album, string p_artist, string p_genre)
    {
        AlbumListPanelScript.Instance().FilterList(p_song, p_album, p_artist, p_genre);
        return ApplicationSettings.FilteredAlbumList.Select(album => album.AlbumName).ToList();
    }

    [Fact]
    public void FilterListMatchesEachFieldIgnoringCaseAndLabelsTheFirstFilter()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "R"), "Stone", "Rock Album", 2, "Band A", "Hard Rock");
        Jukebox.Mp3(Path.Combine(music, "J"), "Blue Note", "Jazz Time", 2, "Sax Man", "Jazz");
        Jukebox.Mp3(Path.Combine(music, "B"), "Late", "Blues Hour", 2, "Band B", "Blues");
        Jukebox.Start(Jukebox.Ini(music));
        UnityEngine.UI.Text label = AlbumListPanelScript.Instance().FilterListLabel;

        // "BLUE" only matches the song title "Blue Note", so case is ignored. "Blues Hour" is left
        // out because the song filter looks only at titles. The label reports the count and the
        // song filter text.
        Assert.Equal(new[] { "Jazz Time" }, Filter("BLUE", "", "", ""));
        Assert.Equal("Showing 1 Albums that has \"BLUE\" in the Song title.  Press CANCEL to clear filter.", label.text);
        Assert.Equal(new[] { "Blues Hour" }, Filter("", "blues", "", ""));
        // Both "Band A" and "Band B" artists match. Results come back in album name order, not
        // folder order.
        Assert.Equal(new[] { "Blues Hour", "Rock Album" }, Filter("", "", "band", ""));
        Assert.Equal(new[] { "Rock Album" }, Filter("", "", "", "rock"));
        // The filters combine as alternatives: "stone" finds Rock Album by song and "jazz" finds
        // Jazz Time by genre. The label still names only the song filter, with the total of 2.
        Assert.Equal(new[] { "Jazz Time", "Rock Album" }, Filter("stone", "", "", "jazz"));
        Assert.StartsWith("Showing 2 Albums that has \"stone\" in the Song title.", label.text);
        // Three spaces are searched for as literal text rather than treated as blank, and no album
        // name holds them.
        Assert.Empty(Filter("", "   ", "", ""));
        Assert.Equal(new[] { "Blues Hour", "Jazz Time", "Rock Album" }, Filter("", "", "", ""));
        // Clearing every filter also empties the label.
        Assert.Equal(string.Empty, label.text);
    }

    [Fact]
    public void DigitEntryCancelsOneStepAtATimeAndOutOfRangeNumbersQueueNothing()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "A"), "A Song", "A Album", 20);
        Jukebox.Mp3(Path.Combine(music, "B"), "B Song", "B Album", 20);
        Jukebox.Mp3(Path.Combine(music, "C"), "C One", "C Album", 20);
        Jukebox.Mp3(Path.Combine(music, "C"), "C Two", "C Album", 20);
        Jukebox.Start(Jukebox.Ini(music));

        // KeypadPlus with no digits entered does not start album entry.
        Jukebox.Press("KeypadPlus");
        Assert.DoesNotContain("Album #", Jukebox.Screen());
        // KeypadMinus drops the 2, so KeypadPlus accepts album 1 and moves on to the song number.
        Jukebox.Press("Keypad1", "Keypad2", "KeypadMinus", "KeypadPlus");
        Assert.Contains("Song #", Jukebox.Screen());
        // In song entry, KeypadMinus steps back to album entry and keeps the "1" already accepted.
        Jukebox.Press("KeypadMinus");
        List<string> screen = Jukebox.Screen();
        Assert.Equal("1", screen[screen.IndexOf("Album #") + 1]);
        Assert.DoesNotContain("Song #", screen);
        Jukebox.Press("KeypadMinus");
        Assert.DoesNotContain("Album #", Jukebox.Screen());

        // Ten nines go far past the three albums, yet the album number shows 3, the last album,
        // and only that album is listed.
        Jukebox.Press(Enumerable.Repeat("Keypad9", 10).Prepend("RightArrow").Append("KeypadPlus").ToArray());
        screen = Jukebox.Screen();
        Assert.Equal("3", screen[screen.IndexOf("Album #") + 1]);
        Assert.Equal(new[] { 3 }, Jukebox.ShownAlbums(true));
        // Album 3 holds two songs, so song 5 queues nothing and song entry closes.
        Jukebox.Press("Keypad5", "KeypadPlus");
        Assert.Contains("NO SONGS IN THE QUEUE. ADD SOME!", Jukebox.Screen());
        Assert.DoesNotContain("Song #", Jukebox.Screen());
        Jukebox.Press("Keypad3", "KeypadPlus", "Keypad2", "KeypadPlus");
        Assert.Contains("1 SONG IN THE QUEUE", Jukebox.Screen());
    }

    [Fact]
    public void SongsOutsideTheLengthLimitsAreSkipped()
    {
        string music = Jukebox.NewMusicFolder();
        string tooShort = Jukebox.Mp3(Path.Combine(music, "Album"), "A Short", "Album", 0.5);
        string tooLong = Jukebox.Mp3(Path.Combine(music, "Album"), "B Long", "Album", 12);
        Jukebox.Mp3(Path.Combine(music, "Album"), "C Fine", "Album", 9);
        Jukebox.Start(Jukebox.Ini(music, "MaxSongLength=00:00:10\n"));
        // Waits up to 30 frames for the first random song to start.
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Contains("Songs Played: 1, Random Songs Played: 1"), 30));

        // Queues songs 1, 2 and 3 of the one album, then presses Tab. Songs Played rises by only
        // one and the queue empties, because the 0.5 and 12 second songs fall outside the limits.
        Jukebox.Press("Keypad1", "KeypadPlus", "Keypad1", "KeypadPlus", "Keypad1", "KeypadPlus", "Keypad2", "KeypadPlus", "Keypad1", "KeypadPlus", "Keypad3", "KeypadPlus", "Tab");
        Assert.Contains("Songs Played: 2, Random Songs Played: 1", Jukebox.Screen());
        Assert.Contains("NO SONGS IN THE QUEUE. ADD SOME!", Jukebox.Screen());
        string log = Jukebox.Text("SimpleJukeBoxRunLog.txt");
        Assert.Contains("MP3 skipped, too short. (" + tooShort + ")", log);
        Assert.Contains("MP3 skipped, too long. (" + tooLong + ")", log);
    }

    [Fact]
    public void ASongThatWillNotPlayGoesToTheBadListAndTheNextScanLeavesItOut()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Album"), "Good", "Album", 20);
        string tiny = Jukebox.Mp3(Path.Combine(music, "Album"), "Tiny", "Album", 0);
        // A minimum of zero lets the zero-length song through the length check, so it is only
        // caught when it fails to play.
        Jukebox.Start("[General]\nMP3Path=" + music + "\nMinSongLength=00:00:00\n");

        Jukebox.Press("Keypad1", "KeypadPlus", "Keypad2", "KeypadPlus", "Tab");
        // The bad list stores the path in lower case.
        Assert.Contains(tiny.ToLower(), Jukebox.Text("SimpleJukeBoxBadFileList.txt"));
        Assert.Contains("Problematic MP3 Detected! (" + tiny + ")", Jukebox.Text("SimpleJukeBoxRunLog.txt"));

        Jukebox.Restart();
        // After the restart the scan leaves out the listed file, so only "Good" is counted.
        Assert.Contains("1 songs in 1 albums found.", Jukebox.Screen());
    }

    [Fact]
    public void SettingsSectionsHideMenuOptionsAndTheFirstValueWins()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Album"), "Song", "Album");
        // The comment line is ignored even though it holds a section name. Keys match without
        // regard to case, and spaces around "=" are allowed.
        Jukebox.Start("# [MainMenu] Quit=false in a comment\n[General]\nMP3Path=" + music + "\nMinSongLength=00:00:01\n[SearchMenu]\nSearchForAlbum = false\n"
            + "[AdvancedMenu]\nremovesong=FALSE\nClearQueue=no\n[CacheMenu]\nRebuildCache=false\n[MainMenu]\nQuit=false\nQuit=true\n");

        // Space opens the main menu, and Quit stays hidden because its first value, false, wins
        // over the later true.
        Jukebox.Press("Space");
        Assert.Contains("5. Advanced Options", Jukebox.Screen());
        Assert.DoesNotContain("9. Quit Simple JukeBox", Jukebox.Screen());
        Jukebox.Press("Keypad3");
        Assert.Contains("2. Search For Artist", Jukebox.Screen());
        Assert.DoesNotContain(Jukebox.Screen(), line => line.Contains("Search For Album"));
        Jukebox.Press("Keypad9", "Keypad5");
        List<string> screen = Jukebox.Screen();
        // ClearQueue=no does not hide Clear Queue; only "false", in any case, hides an option.
        Assert.Contains("1. Clear Queue", screen);
        Assert.Contains("4. Remove Album", screen);
        Assert.DoesNotContain("Remove Song", string.Join("\n", screen));
        // Opens a submenu whose back option leads to Advanced, and Rebuild Cache is hidden there.
        Jukebox.Press("Keypad3");
        Assert.Contains("9. Back To Advanced", Jukebox.Screen());
        Assert.DoesNotContain("Rebuild Cache", string.Join("\n", Jukebox.Screen()));
    }

    [Fact]
    public void KeyFileNumbersReplaceTheDefaultsAndOtherValuesKeepThem()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Album"), "Song", "Album", 20);
        // MenuKey is given as a number, while SkipKey is given as a word.
        Jukebox.Start(Jukebox.Ini(music), ("SimpleJukeBoxKeys.txt", "MenuKey = 109\nSkipKey = tab\n"));

        Jukebox.Press("Space");
        // The numeric MenuKey replaces Space, so the menu only opens with M.
        Assert.DoesNotContain("Main Menu", Jukebox.Screen());
        Jukebox.Press("M");
        Assert.Contains("Main Menu", Jukebox.Screen());
        // "tab" is not a number, so the default skip key stays and Tab skips to a second random
        // song.
        Jukebox.Press("Escape", "Tab");
        Assert.Contains("Songs Played: 2, Random Songs Played: 2", Jukebox.Screen());
    }

    [Fact]
    public void PlayListFileNamesEachListAndQueuesItsSongsInOrder()
    {
        string music = Jukebox.NewMusicFolder();
        string a = Jukebox.Mp3(Path.Combine(music, "Album"), "A Song", "Album", 20);
        string b = Jukebox.Mp3(Path.Combine(music, "Album"), "B Song", "Album", 20);
        string c = Jukebox.Mp3(Path.Combine(music, "Album"), "C Song", "Album", 20);
        // Each bracketed name starts a list of paths. Comment and blank lines are ignored, and
        // list C comes before A on purpose.
        Jukebox.Start(Jukebox.Ini(music), ("SimpleJukeBoxPlayLists.txt", "# lists\n[Road \"Trip\"]\n" + c + "\n" + a + "\n\n[Party]\n" + b + "\n"));

        Jukebox.Press("Space", "Keypad5", "Keypad2");
        // Double quotes inside a list name are shown as single quotes, and lists are numbered from
        // 0 in file order.
        Assert.Contains("0. Queue Play List \"Road 'Trip'\"", Jukebox.Screen());
        Assert.Contains("1. Queue Play List \"Party\"", Jukebox.Screen());
        Jukebox.Press("Keypad0");
        List<string> screen = Jukebox.Screen();
        int queue = screen.IndexOf("2 SONGS IN THE QUEUE");
        // Each queue entry appears as album number, song number, title and album. C Song (album 1,
        // song 3) comes before A Song (album 1, song 1), just as the file lists them.
        Assert.Equal(new[] { "1", "3", "C Song", "Album", "1", "1", "A Song", "Album" }, screen.Skip(queue + 1).Take(8));
    }
}

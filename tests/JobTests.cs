/*
 * Drives the jukebox end to end, one test per job. Each test writes generated MP3s into fresh
 * music folders through the Jukebox helper, starts the program with an ini text, and then feeds it
 * key presses, clicks and frames. It checks the results in three places: the rendered screen as a
 * list of text lines, the album numbers on show, and the text files the program writes in
 * Jukebox.DataFolder. Restart runs the program again over the same data folder, so several tests
 * check that counts, keys and lists saved in one run are read by the next. InOrder and Playing are
 * the screen matchers the tests share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/jobs.md, through the example's scenes.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each line is searched for only after the previous match, so the lines must appear in this
    /// order with anything between them, and a repeated line needs a later copy of its own: on [a,
    /// b, a], asking for a, a matches at 0 and then at 2, while b, b fails. An empty list always
    /// passes, and a failure prints the whole screen.
    /// </summary>
    private static void InOrder(List<string> p_screen, params string[] p_lines)
    {
        int at = -1;
        foreach (string line in p_lines)
        {
            at = p_screen.IndexOf(line, at + 1);
            Assert.True(at >= 0, line + " not in order in:\n" + string.Join("\n", p_screen));
        }
    }

    /// <summary>
    /// The now-playing title is the line just above its album line.
    /// </summary>
    private static bool Playing(string p_title)
    {
        // The title can also sit in the album list or the queue, so each copy is tried until one
        // is followed by the album line. An absent title gives -1, skips the loop and returns
        // false, and the Count check keeps a title on the last line from reading past the end.
        List<string> screen = Jukebox.Screen();
        int at = screen.IndexOf(p_title);
        for (; at >= 0; at = screen.IndexOf(p_title, at + 1))
        {
            if (at + 1 < screen.Count && screen[at + 1].StartsWith("<color=#FFFFFF>Album:</color>"))
            {
                return true;
            }
        }
        return false;
    }

    [Fact]
    public void J1_StartupScanNumbersAlbumsAndSongsAndSavesTheCache()
    {
        string music = Jukebox.NewMusicFolder();
        string other = Jukebox.NewMusicFolder();
        // Zebra is written before Apple, and the Jazz album comes from the second path, so the
        // order checks below show sorting rather than file or folder order.
        string zebra = Jukebox.Mp3(Path.Combine(music, "Rock"), "Zebra Song", "Rock Album");
        Jukebox.Mp3(Path.Combine(music, "Rock"), "Apple Song", "Rock Album");
        Jukebox.Mp3(Path.Combine(other, "Jazz"), "Blue", "Jazz Time");
        // A file with an .mp3 name but text content: it must stay out of the song count and land
        // in the bad file list with its path lowercased.
        File.WriteAllText(Path.Combine(music, "Rock", "Broken.mp3"), "not an mp3");

        Jukebox.Boot(Jukebox.Ini(music + ";" + other));
        // One frame after Boot the screen must already show the title and the loading text; Start
        // then brings the jukebox up with the same ini for the remaining checks.
        Jukebox.Frames(1);
        InOrder(Jukebox.Screen(), "Simple JukeBox 1.3", "Loading Settings...");
        Jukebox.Start(Jukebox.Ini(music + ";" + other));

        // Albums are expected to be numbered by name (Jazz Time 1, Rock Album 2) and songs by
        // title within an album (Apple Song 1, Zebra Song 2), and the broken file is not counted.
        InOrder(Jukebox.Screen(), "3 songs in 2 albums found.", "1", "Jazz Time", "All Tracks", "Blue", "2", "Rock Album", "All Tracks", "1", "Apple Song", "2", "Zebra Song");
        // Cache lines are expected as path|title|album|artist|genre; here the last two fields hold
        // the text Artist and Genre, since this song was made without either.
        Assert.Contains(zebra + "|Zebra Song|Rock Album|Artist|Genre", Jukebox.Text("SimpleJukeBoxCache.txt"));
        Assert.Contains(Path.Combine(music, "Rock", "Broken.mp3").ToLower(), Jukebox.Text("SimpleJukeBoxBadFileList.txt"));
    }

    [Fact]
    public void J1_NoMp3PathShowsTheMessageAndEscapeQuits()
    {
        // An empty MP3Path, with 100 given to FramesUntil as its limit; the message, double spaces
        // included, must match a whole screen line.
        Jukebox.Boot("[General]\nMP3Path=\n");
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Contains("No MP3 Files were found!  Check your Config File! Press ESC to Exit."), 100));
        // Quitting must wait for Escape and must not follow from the message itself.
        Assert.False(EngineHost.QuitCalled);
        Jukebox.Press("Escape");
        Assert.True(EngineHost.QuitCalled);
    }

    [Fact]
    public void J2_MainScreenShowsTheFirstPageAndAnEmptyQueue()
    {
        string music = Jukebox.NewMusicFolder();
        // Five one-song albums, one more than the four the first page is expected to show.
        foreach (string album in new[] { "A", "B", "C", "D", "E" })
        {
            Jukebox.Mp3(Path.Combine(music, album), album + " Song", album + " Album");
        }
        Jukebox.Start(Jukebox.Ini(music));

        List<string> screen = Jukebox.Screen();
        // E Album is album 5, so its absence and ShownAlbums 1 to 4 show that only one page is on
        // screen.
        InOrder(screen, "5 songs in 5 albums found.", "Version 1.3", "1", "A Album", "[image Sprites/blank-cd]", "0", "All Tracks", "1", "A Song", "4", "D Album", "All Tracks", "D Song", "NO SONGS IN THE QUEUE. ADD SOME!");
        Assert.DoesNotContain("E Album", screen);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Jukebox.ShownAlbums());
        Transform content = AlbumListPanelScript.Instance().AlbumListContentPanel;
        // The rounded x,y pairs of all the content panel's children must give exactly four
        // different spots, so no two album panels are drawn on top of each other.
        Assert.Equal(4, Enumerable.Range(0, content.childCount).Select(i => Math.Round(content.GetChild(i).localPosition.x) + "," + Math.Round(content.GetChild(i).localPosition.y)).Distinct().Count());
    }

    [Fact]
    public void J3_CoversComeFromThePictureTheFolderJpgOrTheBlankCd()
    {
        string music = Jukebox.NewMusicFolder();
        // The three albums cover the three cover sources: a 100-byte embedded picture, a 50-byte
        // cover.jpg beside the song, and neither, which gives the blank CD sprite.
        Jukebox.Mp3(Path.Combine(music, "Art"), "Art Song", "Art", 20, p_picture: new byte[100]);
        Jukebox.Mp3(Path.Combine(music, "Folder"), "Folder Song", "Folder", 20);
        File.WriteAllBytes(Path.Combine(music, "Folder", "cover.jpg"), new byte[50]);
        string plain = Jukebox.Mp3(Path.Combine(music, "Plain"), "Plain Song", "Plain", 20);
        Jukebox.Start(Jukebox.Ini(music));

        InOrder(Jukebox.Screen(), "Art", "[image 100 bytes]", "Folder", "[image 50 bytes]", "Plain", "[image Sprites/blank-cd]");
        // Album 2, song 1 queues Folder Song; Tab then skips the song playing at start, so the
        // queued song comes on.
        Jukebox.Press("Keypad2", "KeypadPlus", "Keypad1", "KeypadPlus", "Tab");
        Assert.True(Playing("Folder Song"));
        // The image line just above the now-playing title must be the folder picture.
        Assert.Equal("[image 50 bytes]", Jukebox.Screen()[Jukebox.Screen().LastIndexOf("Folder Song") - 1]);
        // The sprite is compared with == after the next Tab, and == treats a destroyed Unity
        // object as null, so the old cover must be destroyed once the song changes.
        Sprite cover = UnityEngine.Object.FindObjectOfType<CurrentAlbumScript>().AlbumCover.sprite;
        Jukebox.Press("Tab");
        Assert.True(cover == null);

        // Overwriting the file makes it unreadable while its cache entry stays; after the restart
        // the album must still list it, under its path, as track 1.
        File.WriteAllText(plain, "no longer an mp3");
        Jukebox.Restart();
        InOrder(Jukebox.Screen(), "Plain", "[image Sprites/blank-cd]", "All Tracks", "1", plain);
        // Queuing that track and then skipping must end with an empty queue.
        Jukebox.Press("Keypad3", "KeypadPlus", "Keypad1", "KeypadPlus", "Tab");
        Assert.Contains("NO SONGS IN THE QUEUE. ADD SOME!", Jukebox.Screen());
    }

    [Fact]
    public void J4_PageKeysSlideOneColumnAndStopAtTheEnds()
    {
        string music = Jukebox.NewMusicFolder();
        for (int i = 1; i <= 10; i++)
        {
            // Each album gets a picture of a different size, 1 to 10 bytes; {0:00} pads the
            // number, so name order runs 01 to 10 rather than 1, 10, 2.
            Jukebox.Mp3(Path.Combine(music, "A" + i), "Song " + i, string.Format("Album {0:00}", i), p_picture: new byte[i]);
        }
        Jukebox.Start(Jukebox.Ini(music));
        Transform content = AlbumListPanelScript.Instance().AlbumListContentPanel;
        // The sprite on the panel labelled 1, taken before any paging.
        Sprite cover = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<AlbumPanelScript>()).Single(panel => panel.AlbumNumberLabel.text == "1").AlbumCover.sprite;

        Jukebox.Press("RightArrow");
        // One RightArrow moves the view from 1–4 to 3–6, two albums, which is one column.
        Assert.Equal(new[] { 3, 4, 5, 6 }, Jukebox.ShownAlbums());
        Jukebox.Press("LeftArrow");
        Assert.Equal(new[] { 1, 2, 3, 4 }, Jukebox.ShownAlbums());
        // Paging away and back must destroy the sprite first loaded for album 1.
        Assert.True(cover == null);
        Jukebox.Press("LeftArrow");
        // LeftArrow on the first page changes nothing.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Jukebox.ShownAlbums());
    }

    [Fact]
    public void J5_DigitsAndAcceptQueueASongOrAWholeAlbum()
    {
        string music = Jukebox.NewMusicFolder();
        for (int i = 1; i <= 6; i++)
        {
            // Albums 1 to 6 get one song each; album 5 gets a second, "Second", which sorts after
            // "Only 5" as song 2.
            Jukebox.Mp3(Path.Combine(music, "A" + i), "Only " + i, "Album " + i, 20);
        }
        Jukebox.Mp3(Path.Combine(music, "A5"), "Second", "Album 5", 20);
        Jukebox.Start(Jukebox.Ini(music, "ScreenWidth=512\nScreenHeight=384\n"));

        // An album digit then accept: the screen shows the picked album and waits for a song
        // number, and album 5 must be scrolled into view.
        Jukebox.Press("Keypad5", "KeypadPlus");
        InOrder(Jukebox.Screen(), "Album #", "5", "Song #");
        Assert.Contains(5, Jukebox.ShownAlbums());
        Jukebox.Press("Keypad2", "KeypadPlus");
        InOrder(Jukebox.Screen(), "1 SONG IN THE QUEUE", "5", "2", "Second", "Album 5");
        // The new queue entry must be drawn at scale 1 on this small screen.
        Assert.Equal(1f, QueuePanelScript.Instance().ContentPanel.GetChild(0).localScale.x);
        // Song 0 queues the whole album: 1 + 2 songs = 3.
        Jukebox.Press("Keypad5", "KeypadPlus", "Keypad0", "KeypadPlus");
        Assert.Contains("3 SONGS IN THE QUEUE", Jukebox.Screen());
        // Album 1 has no song 7, so the count stays at 3.
        Jukebox.Press("Keypad1", "KeypadPlus", "Keypad7", "KeypadPlus");
        Assert.Contains("3 SONGS IN THE QUEUE", Jukebox.Screen());
        // KeypadMinus removes the last digit, so 12 goes back to 1; the next two presses back out
        // of the entry, and a click on a song title then queues it as the fourth song.
        Jukebox.Press("Keypad1", "Keypad2", "KeypadMinus");
        InOrder(Jukebox.Screen(), "Album #", "1");
        Jukebox.Press("KeypadMinus", "KeypadMinus");
        Jukebox.Click("Only 1");
        Assert.Contains("4 SONGS IN THE QUEUE", Jukebox.Screen());
    }

    [Fact]
    public void J6_QueuedSongsPlayInOrderWithTheirInformation()
    {
        string music = Jukebox.NewMusicFolder();
        // A First is 2 seconds long and has its own artist and genre, so it ends on its own and
        // its details can be checked.
        string first = Jukebox.Mp3(Path.Combine(music, "Album"), "A First", "Album", 2, "The Band", "Rock");
        Jukebox.Mp3(Path.Combine(music, "Album"), "B Second", "Album");
        Jukebox.Mp3(Path.Combine(music, "Other"), "C Other", "Other");
        Jukebox.Start(Jukebox.Ini(music));

        // Album is album 1, and its songs sort as A First then B Second, so these keys queue song
        // 1 and then song 2.
        Jukebox.Press("Keypad1", "KeypadPlus", "Keypad1", "KeypadPlus", "Keypad1", "KeypadPlus", "Keypad2", "KeypadPlus");
        Assert.Contains("2 SONGS IN THE QUEUE", Jukebox.Screen());
        // Tab skips the random song at start, so A First plays and one song stays queued.
        Jukebox.Press("Tab");
        List<string> screen = Jukebox.Screen();
        InOrder(screen, "1 SONG IN THE QUEUE", "A First", "<color=#FFFFFF>Album:</color> Album", "<color=#FFFFFF>Artist:</color> The Band",
            "\n<color=#FFFFFF>Album #:</color> 1\n<color=#FFFFFF>Song #:</color> 1\n<color=#FFFFFF>Year:</color> 1999\n<color=#FFFFFF>Genre:</color> Rock");
        // The time line reads elapsed [length], both under ten seconds.
        Assert.True(screen.Any(line => Regex.IsMatch(line, @"^00:00:0\d \[00:00:0\d\]$")), string.Join("|", screen));
        // The pattern accepts Played 1 or 2, and Skipped either empty or 1.
        Assert.Contains(screen, line => Regex.IsMatch(line, "^Played: [12], Skipped: 1?$"));
        // The random start song and A First make two plays, one of them random.
        Assert.Contains("Songs Played: 2, Random Songs Played: 1", screen);
        // A First lasts 2 s, so B Second must follow with no key press, which leaves the queue
        // empty.
        Assert.True(Jukebox.FramesUntil(() => Playing("B Second")));
        Assert.Contains("NO SONGS IN THE QUEUE. ADD SOME!", Jukebox.Screen());
    }

    [Fact]
    public void J6_SecondStartFromTheCachePlaysAMixedCasePath()
    {
        string music = Jukebox.NewMusicFolder();
        // The capitals in the folder name check that the path saved in the cache still opens on
        // the next start.
        Jukebox.Mp3(Path.Combine(music, "Rock Album"), "Song One", "Rock Album");
        Jukebox.Start(Jukebox.Ini(music));
        // Space opens the main menu and 9 quits, which ends this run.
        Jukebox.Press("Space", "Keypad9");

        Jukebox.Restart();
        Assert.True(Jukebox.FramesUntil(() => Playing("Song One"), 10));
        // Each run played one random song, so the totals include the first run's play.
        Assert.Contains("Songs Played: 2, Random Songs Played: 2", Jukebox.Screen());
    }

    [Fact]
    public void J7_PauseHoldsTheSongSkipCountsAndVolumeKeysSaveTheLevel()
    {
        string music = Jukebox.NewMusicFolder();
        // The eight-second song gives the clock time to be seen moving.
        Jukebox.Mp3(Path.Combine(music, "Album"), "Long Song", "Album", 8);
        Jukebox.Start(Jukebox.Ini(music));
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Any(line => line.EndsWith("[00:00:01]"))));

        Jukebox.Press("Pause");
        // "wait 1.5" passes real time, and a paused song must still read one second.
        Program.RunCommand("wait 1.5");
        Assert.Contains(Jukebox.Screen(), line => line.EndsWith("[00:00:01]"));
        Jukebox.Press("Pause");
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Any(line => line.EndsWith("[00:00:02]"))));

        // Tab skips the long song: two plays, one skip, and the next song's clock back at zero.
        Jukebox.Press("Tab");
        Assert.Contains("Played: 2, Skipped: 1", Jukebox.Screen());
        Assert.Contains(Jukebox.Screen(), line => line.EndsWith("[00:00:00]"));

        // Volume starts at 50; Home adds 1 and each End takes 1 away, so 50 + 1 − 2 = 49, saved
        // after each press.
        Assert.Equal("50", Jukebox.Text("SimpleJukeBoxVolume.txt"));
        Jukebox.Press("Home");
        Assert.Equal("51", Jukebox.Text("SimpleJukeBoxVolume.txt"));
        Jukebox.Press("End", "End");
        Assert.Equal("49", Jukebox.Text("SimpleJukeBoxVolume.txt"));
    }

    [Fact]
    public void J8_MainMenuListsItsOptionsAndADigitPicksOne()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Album"), "Song", "Album");
        // SetupKeys=false under [MainMenu] removes Setup Keys, so Advanced Options sits at 4 here.
        Jukebox.Start(Jukebox.Ini(music, "[MainMenu]\nSetupKeys=false\n"));

        Jukebox.Press("Space");
        List<string> screen = Jukebox.Screen();
        InOrder(screen, "Main Menu", "1. Goto Current Album", "2. Most Popular Songs", "3. Search", "4. Advanced Options", "9. Quit Simple JukeBox");
        Assert.DoesNotContain(screen, line => line.Contains("Setup Keys"));
        // 3 opens the search submenu, and Escape must close it.
        Jukebox.Press("Keypad3");
        InOrder(Jukebox.Screen(), "Search Menu", "1. Search For Song", "2. Search For Album", "3. Search For Artist", "4. Search For Genre", "9. Back To Main");
        Jukebox.Press("Escape");
        Assert.DoesNotContain("Search Menu", Jukebox.Screen());
    }

    [Fact]
    public void J9_GotoCurrentAlbumFlipsToThePlayingSong()
    {
        string music = Jukebox.NewMusicFolder();
        for (int i = 1; i <= 10; i++)
        {
            // Song 9 lasts 3 s and the others 0.5 s, which gives the wait below a longer window in
            // which song 9 is playing.
            Jukebox.Mp3(Path.Combine(music, "A" + i), "Song " + i, string.Format("Album {0:00}", i), i == 9 ? 3 : 0.5);
        }
        Jukebox.Start(Jukebox.Ini(music));
        Assert.True(Jukebox.FramesUntil(() => Playing("Song 9"), 100));

        // Main menu item 1 is Goto Current Album; the start page shows albums 1 to 4, so album 9
        // in view means the list paged to it.
        Jukebox.Press("Space", "Keypad1");
        Jukebox.Frames(100);
        Assert.Contains(9, Jukebox.ShownAlbums());
    }

    [Fact]
    public void J10_MostPopularSongsListsThePlayStatsAfterARestart()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Rock Album"), "Song One", "Rock Album");
        Jukebox.Start(Jukebox.Ini(music));
        // Quitting from the menu must end the run before the restart.
        Jukebox.Press("Space", "Keypad9");
        Assert.True(EngineHost.QuitCalled);

        Jukebox.Restart();
        Jukebox.Press("Space", "Keypad2");
        // The top-10 list must show entry 0 with Song One and its album, and Keypad0 then queues
        // that entry.
        InOrder(Jukebox.Screen(), "Top 10 Songs", "0", "Song One", "Rock Album", "1", "1");
        Jukebox.Press("Keypad0");
        Assert.Contains("1 SONG IN THE QUEUE", Jukebox.Screen());
    }

    [Fact]
    public void J11_SearchWheelFiltersTheAlbumsAndTwoCancelsBringThemBack()
    {
        string music = Jukebox.NewMusicFolder();
        // The albums sort as Blues Hour 1, Jazz Time 2 and Rock Album 3, and only Jazz Time
        // contains a J.
        Jukebox.Mp3(Path.Combine(music, "R"), "Stone", "Rock Album");
        Jukebox.Mp3(Path.Combine(music, "J"), "Blue", "Jazz Time");
        Jukebox.Mp3(Path.Combine(music, "B"), "Late", "Blues Hour");
        Jukebox.Start(Jukebox.Ini(music));

        Jukebox.Press("Space", "Keypad3", "Keypad2");
        Assert.Contains("Search For Album", Jukebox.Screen());
        // Nine RightArrow steps move the letter wheel from A to J, and KeypadPlus adds that letter
        // to the search text.
        Jukebox.Press(Enumerable.Repeat("RightArrow", 9).Append("KeypadPlus").ToArray());
        List<string> screen = Jukebox.Screen();
        Assert.Contains("Showing 1 Albums that has \"J\" in the Album name.  Press CANCEL to clear filter.", screen);
        // The filtered album keeps its number, 2.
        Assert.Equal(new[] { 2 }, Jukebox.ShownAlbums());
        // Plus adds J again, which matches no album; Minus then removes the last letter and album
        // 2 returns.
        Jukebox.Press("KeypadPlus");
        Assert.Contains("Showing 0 Albums that has \"JJ\" in the Album name.  Press CANCEL to clear filter.", Jukebox.Screen());
        Jukebox.Press("KeypadMinus");
        Assert.Equal(new[] { 2 }, Jukebox.ShownAlbums());
        Jukebox.Press("Escape");
        Assert.DoesNotContain("Search For Album", Jukebox.Screen());

        // Escape closed the menu; these two Minus presses on the main screen clear the filter and
        // bring all three albums back.
        Jukebox.Press("KeypadMinus", "KeypadMinus");
        Assert.DoesNotContain(Jukebox.Screen(), line => line.StartsWith("Showing"));
        Assert.Equal(new[] { 1, 2, 3 }, Jukebox.ShownAlbums());

        // Reopening search must resume the text J with the wheel back at A, so two Plus presses
        // give JAA; picking album 5 while no albums are shown must raise no exception.
        Jukebox.Press("Space", "Keypad3", "Keypad2", "KeypadPlus", "KeypadPlus", "Escape", "Keypad5", "KeypadPlus");
        InOrder(Jukebox.Screen(), "Album #", "5", "Song #", "Showing 0 Albums that has \"JAA\" in the Album name.  Press CANCEL to clear filter.");
        Assert.DoesNotContain("Exception", Jukebox.Errors());
    }

    [Fact]
    public void J12_TouchPanelActsAsTheKeysAndSearchUsesTheKeyboard()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "R"), "Stone", "Rock Album", 20);
        Jukebox.Mp3(Path.Combine(music, "J"), "Blue", "Jazz Time", 20);
        // Touch features are on, on a 512 by 384 screen.
        Jukebox.Start(Jukebox.Ini(music, "EnableTouchFeatures=true\nScreenWidth=512\nScreenHeight=384\n"));
        InOrder(Jukebox.Screen(), "Touch Panel", "Flip Left", "Flip Right");
        Assert.Contains("Touch HERE for more options!", Jukebox.Screen());

        Jukebox.Click("Touch Panel");
        // The touch buttons are found by these labels; 2 then accept and 1 then accept queue one
        // song.
        Jukebox.Click("2;");
        Jukebox.Click(";accept");
        Jukebox.Click("1;");
        Jukebox.Click(";accept");
        Assert.Contains("1 SONG IN THE QUEUE", Jukebox.Screen());

        Jukebox.Click(";search");
        Assert.Contains("Close", Jukebox.Screen());
        Jukebox.Click("2. Search For Album");
        // The first input button must be drawn at scale 1.
        Assert.Equal(1f, TouchSearchPanelScript.Instance().InputButtonPanel.GetChild(0).localScale.x);
        Jukebox.Click("J");
        Assert.Contains("Showing 1 Albums that has \"J\" in the Album name.  Press CANCEL to clear filter.", Jukebox.Screen());
        // Delete clears the one-letter filter, so both albums return.
        Jukebox.Click("Delete");
        Assert.Equal(new[] { 1, 2 }, Jukebox.ShownAlbums());
    }

    [Fact]
    public void J13_SetupKeysStoresTheKeyAndItTakesEffect()
    {
        string music = Jukebox.NewMusicFolder();
        Jukebox.Mp3(Path.Combine(music, "Album"), "Long Song", "Album", 8);
        Jukebox.Start(Jukebox.Ini(music));

        // With SetupKeys left on, 4 opens Setup Keys; J14 reaches Advanced Options with 5.
        Jukebox.Press("Space", "Keypad4");
        Jukebox.Click("Pause (Pause)");
        Assert.Contains("Press the Key to use for Pause (Pause)", Jukebox.Screen());
        Jukebox.Press("P");
        // 112 is Unity's KeyCode value for P, and it is written to the keys file as soon as the
        // key is pressed.
        Assert.Contains("pausekey = 112", Jukebox.Text("SimpleJukeBoxKeys.txt"));
        Assert.Contains("Pause (P)", Jukebox.Screen());
        Assert.DoesNotContain("Press the Key to use for Pause (Pause)", Jukebox.Screen());
        Jukebox.Click("Close");

        // P must now pause: after 1.5 s of real time the clock still reads one second.
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Any(line => line.EndsWith("[00:00:01]"))));
        Jukebox.Press("P");
        Program.RunCommand("wait 1.5");
        Assert.Contains(Jukebox.Screen(), line => line.EndsWith("[00:00:01]"));

        // The new key must be read back on the next start.
        Jukebox.Restart();
        Jukebox.Press("Space", "Keypad4");
        Assert.Contains("Pause (P)", Jukebox.Screen());
    }

    [Fact]
    public void J14_AdvancedOptionsQueueAPlayListClearTheQueueAndRemoveSongsAndAlbums()
    {
        string music = Jukebox.NewMusicFolder();
        string dropper = Jukebox.Mp3(Path.Combine(music, "Drop"), "Dropper", "Drop Album", 20);
        string keeper = Jukebox.Mp3(Path.Combine(music, "Keep"), "Keeper", "Keep Album", 20);
        string keeperTwo = Jukebox.Mp3(Path.Combine(music, "Keep"), "Keeper Two", "Keep Album", 20);
        // The play list holds Keeper, then a path that does not exist, then Dropper.
        Jukebox.Start(Jukebox.Ini(music), ("SimpleJukeBoxPlayLists.txt", "[Party]\n" + keeper + "\n" + Path.Combine(music, "Gone.mp3") + "\n" + dropper + "\n"));

        // Advanced Options 2 lists the play lists, and 0 queues Party.
        Jukebox.Press("Space", "Keypad5", "Keypad2");
        Assert.Contains("0. Queue Play List \"Party\"", Jukebox.Screen());
        Jukebox.Press("Keypad0");
        // The missing file is left out, and the rest keep the list's order.
        InOrder(Jukebox.Screen(), "2 SONGS IN THE QUEUE", "Keeper", "Dropper");
        // Advanced Options 1 clears the queue.
        Jukebox.Press("Space", "Keypad5", "Keypad1");
        Assert.Contains("NO SONGS IN THE QUEUE. ADD SOME!", Jukebox.Screen());

        // This queues Dropper (album 1, song 1) and plays it with Tab; Advanced Options 5 then
        // puts its album, lowercased, on the ignore album list.
        Jukebox.Press("Keypad1", "KeypadPlus", "Keypad1", "KeypadPlus", "Tab", "Space", "Keypad5", "Keypad5");
        Assert.Contains("drop album", Jukebox.Text("SimpleJukeBoxIgnoreAlbumList.txt"));
        // Keeper Two is album 2, song 2; Advanced Options 4 puts the playing song's path,
        // lowercased, on the ignore file list.
        Jukebox.Press("Keypad2", "KeypadPlus", "Keypad2", "KeypadPlus", "Tab", "Space", "Keypad5", "Keypad4");
        Assert.Contains(keeperTwo.ToLower(), Jukebox.Text("SimpleJukeBoxIgnoreFileList.txt"));

        // Advanced Options 3 then 1 starts a rescan, allowed 300 frames, after which only Keeper
        // is left.
        Jukebox.Press("Space", "Keypad5", "Keypad3", "Keypad1");
        Assert.True(Jukebox.FramesUntil(() => Jukebox.Screen().Contains("1 songs in 1 albums found."), 300));
        InOrder(Jukebox.Screen(), "1", "Keep Album", "All Tracks", "Keeper");
        Assert.DoesNotContain("Keeper Two", Jukebox.Screen());
        Assert.DoesNotContain("Drop Album", Jukebox.Screen());
        // Queuing Party again now gives one song, because Dropper's album is ignored.
        Jukebox.Press("Space", "Keypad5", "Keypad2", "Keypad0");
        Assert.Contains("1 SONG IN THE QUEUE", Jukebox.Screen());
    }

    [Fact]
    public void J15_QuitSavesTheStateThatTheNextStartReads()
    {
        string music = Jukebox.NewMusicFolder();
        string song = Jukebox.Mp3(Path.Combine(music, "Mixed Case"), "Song", "Album", 20);
        Jukebox.Start(Jukebox.Ini(music));
        // Tab skips the start song, which plays again as the library's only song; Advanced Options
        // 4 then ignores it and 9 quits.
        Jukebox.Press("Tab", "Space", "Keypad5", "Keypad4", "Space", "Keypad9");

        Assert.True(EngineHost.QuitCalled);
        Assert.Contains("SongsPlayed=2", Jukebox.Text("SimpleJukeBoxStats.txt"));
        // The one song has two plays and one skip.
        Assert.Contains(song + "|2|1", Jukebox.Text("SimpleJukeBoxPlayStats.txt"));
        Assert.Contains(song.ToLower(), Jukebox.Text("SimpleJukeBoxIgnoreFileList.txt"));

        // Emptying the ignore list lets the song play again after the restart, so every count goes
        // up by one.
        File.WriteAllText(Path.Combine(Jukebox.DataFolder, "SimpleJukeBoxIgnoreFileList.txt"), string.Empty);
        Jukebox.Restart();
        Assert.Contains("Songs Played: 3, Random Songs Played: 3", Jukebox.Screen());
        Assert.Contains("Played: 3, Skipped: 1", Jukebox.Screen());
    }

    [Fact]
    public void J16_RunLogStartsAfreshAtEachStart()
    {
        string music = Jukebox.NewMusicFolder();
        string song = Jukebox.Mp3(Path.Combine(music, "Album"), "Song", "Album", 20);
        Jukebox.Start(Jukebox.Ini(music));
        // A bare digit is logged as input even with no command.
        Jukebox.Press("Keypad1");
        string[] log = File.ReadAllLines(Path.Combine(Jukebox.DataFolder, "SimpleJukeBoxRunLog.txt"));
        Assert.EndsWith(" : Simple JukeBox 1.3", log[0]);
        Assert.Contains(log, line => line.EndsWith(" : Loading Settings..."));
        Assert.Contains(log, line => line.EndsWith(" : Loading MP3 File: " + song + ", isRandom=True"));
        // The last log line must be that key's input line.
        Assert.EndsWith(" : Handing Input: 1, Command: ", log.Last());

        Jukebox.Restart();
        log = File.ReadAllLines(Path.Combine(Jukebox.DataFolder, "SimpleJukeBoxRunLog.txt"));
        // After the restart the log must hold one title line and none of the earlier input, so
        // each start rewrites the log.
        Assert.Single(log, line => line.EndsWith(" : Simple JukeBox 1.3"));
        Assert.DoesNotContain(log, line => line.Contains("Handing Input"));
    }

    [Fact]
    public void J17_FireSafeRunsTheActionInTheBackgroundAndReturnsSoon()
    {
        ManualResetEventSlim started = new ManualResetEventSlim();
        ManualResetEventSlim release = new ManualResetEventSlim();
        bool background = false;
        int thread = 0;
        // The watch times only the fireSafe call, which must return while the action is still
        // blocked on release.
        Stopwatch watch = Stopwatch.StartNew();
        NAudio.runFunc.fireSafe(() =>
        {
            background = Thread.CurrentThread.IsBackground;
            thread = Environment.CurrentManagedThreadId;
            started.Set();
            release.Wait();
        });
        watch.Stop();

        Assert.True(watch.ElapsedMilliseconds < 200, watch.ElapsedMilliseconds + " ms");
        // Waiting on started before reading background and thread lets the action's writes be seen
        // here.
        Assert.True(started.Wait(1000));
        Assert.True(background);
        Assert.NotEqual(Environment.CurrentManagedThreadId, thread);
        // Releasing lets the background thread end.
        release.Set();

        // An action that throws ends its own thread only; the test host would die otherwise.
        NAudio.runFunc.fireSafe(() => throw new InvalidOperationException());
        // The sleep gives the throwing action time to run while the test host is still up.
        Thread.Sleep(200);
    }
}

/*
 * Runs the boot sequence as a coroutine. It loads settings, file lists, key bindings, statistics
 * and the tag cache, then scans each folder in the semicolon-separated MP3 path for .mp3 files.
 * Each file is checked against the bad and ignore lists, taken from the cache or read for tags,
 * and grouped into albums, which are then sorted and numbered. Update polls the shared state every
 * frame: it copies the progress text to the label, loads scene 1 once Initialized is set, and
 * quits on Escape only after a failure message has enabled exit.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartupScript : MonoBehaviour
{
    public Text MainLabel;
    public Text ProgressLabel;

    /// <summary>
    /// Set only when a "no MP3 files" message is shown; Update lets Escape quit only while this is
    /// true.
    /// </summary>
    private bool m_allowExit;
    /// <summary>
    /// Written by the coroutine and read by Update, so the label shows whichever step was last
    /// reached when a frame draws.
    /// </summary>
    private string m_progressText = string.Empty;

    void Start()
    {
        MainLabel.text = string.Format("Simple JukeBox {0}", ApplicationSettings.VERSION_NUMBER);

        ApplicationSettings.DeleteRunLog();
        ApplicationSettings.WriteLog(MainLabel.text);

        // Running as a coroutine lets each yield draw a frame, so the new progress text appears
        // between slow steps.
        StartCoroutine(Startup());
    }

    private IEnumerator Startup()
    {
        // Stays 0 during the scan, so every album is created with number 0; the real numbers are
        // given after sorting below.
        int albumNumber = 0;

        Mp3Album newAlbum = null;

        Mp3File newMp3File = null;

        int songNumber = 0;

        // Keyed by the exact album tag text, so names that differ only in case become separate
        // albums.
        Dictionary<string, Mp3Album> albumList = new Dictionary<string, Mp3Album>();

        // Set when at least one tag was read from disk; this decides whether the cache is saved at
        // the end.
        bool cacheUpdated = false;

        int fileCount = 0;

        m_progressText = "Loading Settings...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;

        // Settings must load first because the resolution, lists and key bindings below read from
        // them.
        ApplicationSettings.LoadSettings();
        Screen.SetResolution(ApplicationSettings.GetScreenWidth(1024), ApplicationSettings.GetScreenHeight(768), true);
        ApplicationSettings.WriteLog(string.Format("Resolution set to {0} x {1}", ApplicationSettings.GetScreenWidth(1024), ApplicationSettings.GetScreenHeight(768)));

        m_progressText = "Loading File Lists...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;

        ApplicationSettings.LoadBadFileList();
        ApplicationSettings.LoadIgnoreFileList();
        ApplicationSettings.LoadIgnoreAlbumList();
        ApplicationSettings.LoadPlayLists();

        m_progressText = "Loading Key Bindings...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;
        ApplicationSettings.LoadKeyBindings();
        ApplicationSettings.SetupKeyCodes();

        m_progressText = "Loading Statistics...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;
        ApplicationSettings.LoadJukeStats();
        ApplicationSettings.LoadPlayStats();

        m_progressText = "Loading MP3 Cache...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;

        ApplicationSettings.LoadMp3Cache();

        // An empty path shows the failure text and enables exit, but the coroutine carries on.
        // Splitting an empty path gives one empty entry, which the folder check skips, so the
        // album check below shows the same message again.
        if (ApplicationSettings.PathToMp3Files == string.Empty)
        {
            m_allowExit = true;
            m_progressText = "No MP3 Files were found!  Check your Config File! Press ESC to Exit.";
            ApplicationSettings.WriteLog(m_progressText);
            yield return null;
        }

        m_progressText = "Processing MP3 Files...";
        ApplicationSettings.WriteLog(m_progressText);
        yield return null;

        // Each ';'-separated entry is scanned on its own. For example, "D:\Music;E:\More" gives
        // two folders, and a folder that does not exist is skipped after its progress message.
        string[] filePaths = ApplicationSettings.PathToMp3Files.Split(';');

        foreach (string filePath in filePaths)
        {
            m_progressText = string.Format("Searching for MP3 files in {0}...", filePath);
            ApplicationSettings.WriteLog(m_progressText);
            yield return null;


            if (Directory.Exists(filePath) == false)
            {
                continue;
            }

            // Lists .mp3 files in the folder and in all of its subfolders.
            string[] fileList = Directory.GetFiles(filePath, "*.mp3", SearchOption.AllDirectories);

            m_progressText = string.Format("Processing MP3s for {0}...", filePath);
            ApplicationSettings.WriteLog(m_progressText);
            yield return null;

            // Reset for each folder, so the caching message counts against this folder's file
            // total.
            fileCount = 0;

            foreach (string fileName in fileList)
            {
                fileCount++;

                // Both lists are matched on the lower-cased full path, so their entries must be
                // lower case to match.
                if ((ApplicationSettings.BadFileList.Contains(fileName.ToLower()) == true) || (ApplicationSettings.IgnoreFileList.Contains(fileName.ToLower()) == true))
                {
                    continue;
                }

                // A cached entry skips tag reading; the cache is keyed by the same lower-cased
                // path.
                if (ApplicationSettings.Mp3Cache.ContainsKey(fileName.ToLower()))
                {
                    newMp3File = ApplicationSettings.Mp3Cache[fileName.ToLower()];
                }
                else
                {
                    // Yields a frame with a caching message when SongCount is a multiple of 25.
                    // For example, SongCount 50 on file 1234 of 5000 reads "Caching 50...(1,234 of
                    // 5,000)".
                    if ((ApplicationSettings.SongCount % 25) == 0)
                    {
                        m_progressText = string.Format("Caching {0}...({1:#,#} of {2:#,#})", ApplicationSettings.SongCount, fileCount, fileList.Length);
                        yield return null;
                    }
                    try
                    {
                        newMp3File = new Mp3File(fileName);
                        newMp3File.Mp3Data = ApplicationSettings.GetMp3TagFromFile(fileName);

                        // A file with no readable tag, or whose tag read throws, is added to the
                        // bad list and kept out of the cache, so later starts skip it at the check
                        // above.
                        if ((newMp3File.Mp3Data == null) || (newMp3File.Mp3Data.Tag == null))
                        {
                            ApplicationSettings.AddBadFile(fileName, false);
                            continue;
                        }
                        // Each field is copied only when the tag has it, so a missing tag field
                        // keeps whatever value Mp3File starts with.
                        if (newMp3File.Mp3Data.Tag.Title != null) newMp3File.SongTitle = newMp3File.Mp3Data.Tag.Title;
                        if (newMp3File.Mp3Data.Tag.Album != null) newMp3File.AlbumName = newMp3File.Mp3Data.Tag.Album;
                        if (newMp3File.Mp3Data.Tag.FirstAlbumArtist != null) newMp3File.Artist = newMp3File.Mp3Data.Tag.FirstAlbumArtist;
                        if (newMp3File.Mp3Data.Tag.FirstGenre != null) newMp3File.Genre = newMp3File.Mp3Data.Tag.FirstGenre;

                        ApplicationSettings.Mp3Cache.Add(fileName.ToLower(), newMp3File);
                        cacheUpdated = true;
                    }
                    catch
                    {
                        ApplicationSettings.AddBadFile(fileName, false);
                        continue;
                    }
                }

                // This check runs after caching, so songs from ignored albums are still cached.
                // The album name is compared in lower case.
                if (ApplicationSettings.IgnoreAlbumList.Contains(newMp3File.AlbumName.ToLower()))
                {
                    continue;
                }

                // Counts only songs that get placed into an album.
                ApplicationSettings.SongCount++;

                if (albumList.ContainsKey(newMp3File.AlbumName))
                {
                    //existing album
                    newAlbum = albumList[newMp3File.AlbumName];
                    newAlbum.SongList.Add(newMp3File);
                }
                else
                {
                    //new album
                    newAlbum = new Mp3Album();
                    newAlbum.AlbumName = newMp3File.AlbumName;
                    newAlbum.AlbumNumber = albumNumber;
                    newAlbum.SongList.Add(newMp3File);

                    albumList.Add(newMp3File.AlbumName, newAlbum);

                    // Each album is added here once, when it is first seen; this is the list that
                    // is sorted and numbered below.
                    ApplicationSettings.NumericAlbumList.Add(newAlbum);
                }
            }
        }

        if (ApplicationSettings.NumericAlbumList.Count == 0)
        {
            m_allowExit = true;
            m_progressText = "No MP3 Files were found!  Check your Config File! Press ESC to Exit.";
            ApplicationSettings.WriteLog(m_progressText);
            yield return null;
        }
        else
        {
            m_progressText = "Creating Album List...";
            ApplicationSettings.WriteLog(m_progressText);
            yield return null;

            // The sort uses Mp3Album's own comparison, and the album numbers then follow this
            // sorted order.
            ApplicationSettings.NumericAlbumList.Sort();

            foreach (Mp3Album album in ApplicationSettings.NumericAlbumList)
            {
                // Numbers start at 1. Three sorted albums get 1, 2 and 3, and the songs in each
                // album are likewise numbered from 1 after their own sort.
                albumNumber++;

                album.AlbumNumber = albumNumber;

                album.SongList.Sort();

                songNumber = 0;

                foreach (Mp3File tempFile in album.SongList)
                {
                    songNumber++;

                    tempFile.SongNumber = songNumber;

                    //make a link to the parent album
                    tempFile.ParentAlbum = album;
                }
            }

            // Both files are written only when a new tag was read; files marked bad during this
            // scan were already saved by AddBadFile.
            if (cacheUpdated)
            {
                m_progressText = "Saving Cache...";
                ApplicationSettings.WriteLog(m_progressText);
                yield return null;

                ApplicationSettings.SaveMp3Cache();
                ApplicationSettings.SaveBadFileList();
            }

            // Setting this makes the next Update load the main scene.
            ApplicationSettings.Initialized = true;
            m_progressText = "Ta Da!";
        }
    }

    void Update()
    {
        // The label is optional; without it, progress goes only to the log.
        if (ProgressLabel != null) ProgressLabel.text = m_progressText;

        if (ApplicationSettings.Initialized)
        {
            // Only the success path sets Initialized, so after a failure the app stays on this
            // scene.
            SceneManager.LoadScene(1);
        }

        // Escape quits only after a failure message, so the key is ignored during a normal load.
        if ((m_allowExit) && (Input.GetKeyDown(KeyCode.Escape)))
        {
            Application.Quit();
        }
    }
}

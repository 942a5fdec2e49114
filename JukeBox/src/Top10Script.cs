/*
 * Shows a dialog of up to ten songs from the play statistics as numbered buttons. A song is queued
 * when its button is clicked or when the matching bound digit key is released. CreateTop10List
 * rebuilds the buttons from SongStats, matching each entry to a cached song and its album.
 * ButtonClicked finds a button by its digit name and passes its album and song numbers to
 * QueueSong. Closing either hides the dialog at once or sets a flag that Update turns into a
 * shrink over several frames. One instance is found through Instance and cached in a static field.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Top10Script : MonoBehaviour
{
    public Text TitleBarText;
    public Transform MenuContent;
    public GameObject DialogObject;
    public GameObject ButtonPrefab;
    public GameObject CloseButton;

    /// <summary>
    /// Set by a slow close; Update shrinks the dialog each frame while this is true and clears it
    /// when done.
    /// </summary>
    private bool m_closeDialog = false;

    /// <summary>
    /// Shared by all callers. Unity's null check treats a destroyed object as null, so Instance
    /// searches again in that case.
    /// </summary>
    static Top10Script m_dialog = null;

    public static Top10Script Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(Top10Script)) as Top10Script;
            // Only logs when no instance is found; callers then get null.
            if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active Top10Script script on a GameObject in your scene.");
        }
        return m_dialog;
    }

    public void ShowDialog()
    {
        DialogObject.SetActive(true);
        // Moving it to the last sibling draws it above the other UI under the same parent.
        DialogObject.transform.SetAsLastSibling();

        // The close button is shown only when touch input is enabled.
        CloseButton.SetActive(ApplicationSettings.IsTouchEnabled());
    }

    /// <summary>
    /// Passing true hides the dialog at once; false starts the shrink animation that Update runs.
    /// </summary>
    public void CloseDialog(bool p_quick)
    {
        if (p_quick)
        {
            DialogObject.SetActive(false);
        }
        else
        {
            m_closeDialog = true;
        }
    }

    public bool IsMenuShowing()
    {
        return DialogObject.activeSelf;
    }

    /// <summary>
    /// Maps the key codes bound to the ten digit settings onto button names "0" to "9"; any other
    /// code does nothing. If two settings share one code, the first match in this chain wins.
    /// </summary>
    public void HandleKeyPress(int p_keyCode)
    {
        if (p_keyCode == ApplicationSettings.ZeroKey)
        {
            ButtonClicked("0");
        }
        else if (p_keyCode == ApplicationSettings.OneKey)
        {
            ButtonClicked("1");
        }
        else if (p_keyCode == ApplicationSettings.TwoKey)
        {
            ButtonClicked("2");
        }
        else if (p_keyCode == ApplicationSettings.ThreeKey)
        {
            ButtonClicked("3");
        }
        else if (p_keyCode == ApplicationSettings.FourKey)
        {
            ButtonClicked("4");
        }
        else if (p_keyCode == ApplicationSettings.FiveKey)
        {
            ButtonClicked("5");
        }
        else if (p_keyCode == ApplicationSettings.SixKey)
        {
            ButtonClicked("6");
        }
        else if (p_keyCode == ApplicationSettings.SevenKey)
        {
            ButtonClicked("7");
        }
        else if (p_keyCode == ApplicationSettings.EightKey)
        {
            ButtonClicked("8");
        }
        else if (p_keyCode == ApplicationSettings.NineKey)
        {
            ButtonClicked("9");
        }
    }

    /// <summary>
    /// Buttons are found by name, which AddButton sets to their list position, so "3" picks the
    /// fourth song. The match ignores case, and when no button matches, nothing happens.
    /// </summary>
    private void ButtonClicked(string p_button)
    {
        TopSongItemScript topSongItem = null;
        GameObject go = null;

        for (int i = 0; i < MenuContent.transform.childCount; i++)
        {
            //get the gameobject for the current item
            go = MenuContent.transform.GetChild(i).gameObject;

            //check to see if this is the one they clicked
            if (go.name.ToLower() == p_button.ToLower())
            {
                //The button that was clicked
                topSongItem = go.GetComponent<TopSongItemScript>();
                HandleMenuEvent(topSongItem.AlbumNumber, topSongItem.SongNumber);
                return;
            }
        }
    }

    private void HandleMenuEvent(int p_albumNumber, int p_songNumber)
    {
        // Queues the chosen song, then starts the animated close.
        ApplicationSettings.QueueSong(p_albumNumber, p_songNumber);

        CloseDialog(false);
    }

    private void AddButton(int p_buttonNumber, string p_songTitle, string p_artist, string p_albumTitle, int p_songNumber, int p_albumNumber, int p_playCount, int p_skipCount)
    {
        GameObject newButton = null;
        Button currButton = null;
        TopSongItemScript song = null;

        //Create a new button with a listener that calls ButtonClicked() when you press it
        newButton = Instantiate(ButtonPrefab);
        newButton.name = p_buttonNumber.ToString();
        song = newButton.GetComponent<TopSongItemScript>();
        song.Title = p_songTitle;
        song.Album = p_albumTitle;
        song.AlbumNumber = p_albumNumber;
        song.Number = p_buttonNumber;
        song.SongNumber = p_songNumber;
        song.StatsInfo = string.Format("Artist: {0}, Song played {1:#,#0} times, skipped {2:#,#0} times.", p_artist, p_playCount, p_skipCount);

        currButton = newButton.GetComponent<Button>();
        // The lambda reads the button's name at click time, so a click goes through the same name
        // lookup as a key press.
        currButton.onClick.AddListener(() => { ButtonClicked(newButton.name); } );

        newButton.transform.SetParent(MenuContent);
        // SetParent keeps the world scale by default, so the local scale is reset to 1; otherwise
        // the parent's scale would shrink or enlarge the button.
        newButton.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Rebuilds the list from scratch on each call.
    /// </summary>
    public void CreateTop10List()
    {
        Mp3File mp3File = null;
        int buttonNumber = 0;

        List<SongStats> topSongs = new List<SongStats>();

        ClearMenuOptions();

        TitleBarText.text = "Top 10 Songs";

        // Copies the stats entries into a list so they can be sorted; the order comes from
        // SongStats' own comparison.
        foreach (string key in ApplicationSettings.SongStats.Keys)
        {
            topSongs.Add(ApplicationSettings.SongStats[key]);
        }

        topSongs.Sort();

        foreach (SongStats song in topSongs)
        {
            // Entries whose file is gone from disk are logged and skipped, and songs missing from
            // the MP3 cache are skipped too, so fewer than ten buttons can appear.
            if (File.Exists(song.SongFilename) == false)
            {
                ApplicationSettings.WriteLog(string.Format("The mp3 \"{0}\" no longer exists.", song.SongFilename));
                continue;
            }
            if (ApplicationSettings.Mp3Cache.ContainsKey(song.SongFilename.ToLower()))
            {
                mp3File = ApplicationSettings.Mp3Cache[song.SongFilename.ToLower()];
                // A cached song with no album link takes the first album in NumericAlbumList whose
                // name matches, ignoring case. The link is stored on the song, so later calls skip
                // this search.
                if (mp3File.ParentAlbum == null)
                {
                    foreach (Mp3Album album in ApplicationSettings.NumericAlbumList)
                    {
                        if (album.AlbumName.ToLower() == mp3File.AlbumName.ToLower())
                        {
                            mp3File.ParentAlbum = album;
                            break;
                        }
                    }
                }
            }
            else
            {
                continue;
            }

            // A song that still has no album has no album number to queue by, so it is logged and
            // left out.
            if(mp3File.ParentAlbum == null)
            {
                ApplicationSettings.WriteLog(string.Format("Could not find the album for song \"{0}\". The Cache may be out of date.", song.SongFilename));
                continue;
            }

            AddButton(buttonNumber, mp3File.SongTitle, mp3File.Artist, mp3File.AlbumName, mp3File.SongNumber, mp3File.ParentAlbum.AlbumNumber, song.PlayCount, song.SkipCount);

            buttonNumber++;

            // buttonNumber reaches 10 after the tenth button, so the list ends at buttons 0 to 9.
            if (buttonNumber > 9) break;
        }
    }

    private void ClearMenuOptions()
    {
        GameObject go = null;
        // Destroy removes objects at the end of the frame, so the children keep their places while
        // this loop runs.
        for (int i = MenuContent.transform.childCount - 1; i >= 0; i--)
        {
            //get the gameobject for the current item
            go = MenuContent.transform.GetChild(i).gameObject;

            Destroy(go);
        }
    }

    public void Update()
    {
        Vector3 currentScale = new Vector3();
        float scaleSize = 0;

        // Each frame takes 0.05 off the scale of the cached instance's transform. Starting at 1, x
        // drops below 0 after about 21 frames; the scale is then reset to 1 for the next show, and
        // the dialog is hidden.
        if(m_closeDialog)
        {
            currentScale = m_dialog.transform.localScale;
            scaleSize = currentScale.x;
            if(scaleSize < 0)
            {
                m_dialog.transform.localScale = new Vector3(1, 1, 1);
                m_closeDialog = false;
                CloseDialog(true);
            }
            else
            {
                scaleSize += -0.05f;
                m_dialog.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
            }
        }
        // Releasing Escape starts the animated close while the dialog is visible.
        if ((Input.GetKeyUp((KeyCode)ApplicationSettings.EscapeKey)) && (Instance().IsMenuShowing()))
        {
            Instance().CloseDialog(false);
        }

        // Digits pick a song only while the dialog shows.
        if (!Instance().IsMenuShowing())
        {
            return;
        }

        // Bound key codes are stored as ints and cast to KeyCode; a digit picks a song when the
        // key is released, not when it is pressed.
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.ZeroKey))
        {
            HandleKeyPress(ApplicationSettings.ZeroKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.OneKey))
        {
            HandleKeyPress(ApplicationSettings.OneKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.TwoKey))
        {
            HandleKeyPress(ApplicationSettings.TwoKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.ThreeKey))
        {
            HandleKeyPress(ApplicationSettings.ThreeKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.FourKey))
        {
            HandleKeyPress(ApplicationSettings.FourKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.FiveKey))
        {
            HandleKeyPress(ApplicationSettings.FiveKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.SixKey))
        {
            HandleKeyPress(ApplicationSettings.SixKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.SevenKey))
        {
            HandleKeyPress(ApplicationSettings.SevenKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.EightKey))
        {
            HandleKeyPress(ApplicationSettings.EightKey);
        }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.NineKey))
        {
            HandleKeyPress(ApplicationSettings.NineKey);
        }
    }
}

/*
 * Runs a numbered, nested menu. Each Create*Menu method fills MenuContent with buttons named by
 * their digit and labelled "n. text", leaving out any option whose entry in
 * ApplicationSettings.Settings is "false". A click or a digit key reaches HandleMenuEvent through
 * ButtonClicked, which cuts the number off the label and switches on the remaining lowercased text
 * to build a submenu, open another panel, change settings or queue a play list. CloseDialog(false)
 * starts a shrink that Update advances each frame until the scale drops below zero, then the panel
 * is hidden and the scale restored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//-------------------------------------------------------------
// Script that controls the Main Menu
//-------------------------------------------------------------
public class MainMenuScript : MonoBehaviour
{
    public Text TitleBarText;
    public Transform MenuContent;
    public GameObject ButtonPrefab;
    public GameObject SongButtonPrefab;
    public GameObject DialogObject;
    public GameObject CloseButton;
    /// <summary>
    /// True while the shrink is running; cleared by ShowDialog and again when the shrink finishes.
    /// </summary>
    private bool m_closeDialog = false;


    /// <summary>
    /// Cached scene instance, found on the first Instance call and searched for again once the
    /// object is destroyed.
    /// </summary>
    private static MainMenuScript m_dialog = null;
    public static MainMenuScript Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(MainMenuScript)) as MainMenuScript;
            if (!m_dialog)
            {
                ApplicationSettings.WriteLog("There needs to be one active MainMenuScript script on a GameObject in your scene.");
            }
        }

        return m_dialog;
    }

    public void ShowDialog()
    {
        DialogObject.SetActive(true);
        DialogObject.transform.SetAsLastSibling();
        // The close button appears only on touch-enabled setups; with a keyboard the menu is
        // closed by the escape key handled in Update.
        CloseButton.SetActive(ApplicationSettings.IsTouchEnabled());

        // Stops any shrink still pending from an earlier CloseDialog(false).
        m_closeDialog = false;
    }

    /// <summary>
    /// p_quick true hides the panel at once; false only sets a flag, so IsMenuShowing keeps
    /// returning true until Update has finished the shrink.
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

    //-------------------------------------------------------------
    // Takes care of the key that was pressed while in the
    // Main Menu
    //-------------------------------------------------------------
    public void HandleKeyPress(int p_keyCode)
    {
        //-------------------------------------------------------------
        //  key assignments
        //-------------------------------------------------------------
        if (p_keyCode == ApplicationSettings.ZeroKey) { ButtonClicked("0"); }
        else if (p_keyCode == ApplicationSettings.OneKey) { ButtonClicked("1"); }
        else if (p_keyCode == ApplicationSettings.TwoKey) { ButtonClicked("2"); }
        else if (p_keyCode == ApplicationSettings.ThreeKey) { ButtonClicked("3"); }
        else if (p_keyCode == ApplicationSettings.FourKey) { ButtonClicked("4"); }
        else if (p_keyCode == ApplicationSettings.FiveKey) { ButtonClicked("5"); }
        else if (p_keyCode == ApplicationSettings.SixKey) { ButtonClicked("6"); }
        else if (p_keyCode == ApplicationSettings.SevenKey) { ButtonClicked("7"); }
        else if (p_keyCode == ApplicationSettings.EightKey) { ButtonClicked("8"); }
        else if (p_keyCode == ApplicationSettings.NineKey) { ButtonClicked("9"); }
    }

    //-------------------------------------------------------------
    // We clicked on one of the menu buttons.
    //-------------------------------------------------------------
    void ButtonClicked(string p_button)
    {
        // Button names are the digits "0" to "9", so a digit with no matching button does nothing;
        // play list buttons start at 0 and other menus at 1, with 9 used for Back or Quit.
        for (int x = 0; x < MenuContent.transform.childCount; x++)
        {
            GameObject child = MenuContent.transform.GetChild(x).gameObject;
            if (child.name.ToLower() == p_button.ToLower())
            {
                // Button presses never carry parameters, so p_parameters is always empty on this
                // path.
                HandleMenuEvent(child.name, child.GetComponentInChildren<Text>().text, string.Empty);
                break;
            }
        }
    }

    //-------------------------------------------------------------
    // Handle when a Menu Item is clicked
    //-------------------------------------------------------------
    private void HandleMenuEvent(string p_buttonName, string p_menuTitle, string p_parameters)
    {
        int albumNumber = 0;
        int songNumber = 0;
        string title = string.Empty;
        string playListName = string.Empty;
        List<string> songList;
        QueueItem queueItem = null;    

        //  get the text for the selected menu
        title = p_menuTitle.Substring(p_menuTitle.IndexOf(".") + 1).Trim().ToLower();
        ApplicationSettings.WriteLog(string.Format("Menu Event, Button: {0} Menu:{1}, Parameters: {2}", p_buttonName, p_menuTitle, p_parameters));

        // title is the label after its first period, trimmed and lowercased, so "3. Search"
        // becomes "search"; a label with no period makes IndexOf return -1, and the whole label is
        // used.
        switch (title)
        {
            case "quit simple jukebox":
                // Application.Quit has no effect inside the editor, so only the flag changes
                // there.
                ApplicationSettings.Quitting = true;
                Application.Quit();
                break;

            case "goto current album":
                // Needs a current song that has a parent album.
                albumNumber = ApplicationSettings.CurrentSong.ParentAlbum.AlbumNumber;
                AlbumListPanelScript.Instance().GotoAlbum(albumNumber);
                CloseDialog(false);
                break;

            case "goto album":
                // Only a numeric p_parameters moves to an album and closes the menu; an empty or
                // non-numeric value leaves the menu open.
                if (int.TryParse(p_parameters, out albumNumber))
                {
                    AlbumListPanelScript.Instance().GotoAlbum(albumNumber);
                    CloseDialog(false);
                }

                break;

            case "back to main":
                CreateMainMenu();
                break;


            // The case text has to equal the button label lowercased, parentheses included, or the
            // option falls through to default.
            case "rebuild cache (causes restart)":
                ApplicationSettings.DeleteMp3Cache();
                ApplicationSettings.RestartJuke();
                break;

            case "back to advanced":
            // Both the main menu entry and the Back button of the cache menu lead to the advanced
            // menu.
            case "advanced options":
                CreateAdvancedMenu();
                break;

            // An exact match here is the advanced menu entry; play list buttons, labelled Queue
            // Play List "name", reach default instead.
            case "queue play list":
                CreatePlayListMenu();
                break;

            case "most popular songs":
                // The list is built before the panel is shown, and the menu then shrinks away
                // behind it.
                Top10Script.Instance().CreateTop10List();
                Top10Script.Instance().ShowDialog();
                CloseDialog(false);                
                break;

            case "setup keys":
                KeyAssignmentScript.Instance().ShowDialog();
                CloseDialog(false);
                break;

            case "cache options":
                CreateCacheMenu();
                break;
                
            case "search":
                CreateSearchMenu();
                break;

            case "search for song":
                // Touch setups use the touch search panel and the rest use the key entry panel,
                // each with the same title and search type.
                if (ApplicationSettings.IsTouchEnabled())
                {
                    TouchSearchPanelScript.Instance().ShowDialog("Search For Song", TouchSearchPanelScript.SearchTypes.Song);
                }
                else
                {
                    SearchEntryPanelScript.Instance().ShowDialog("Search For Song", SearchEntryPanelScript.SearchTypes.Song);
                }
                CloseDialog(false);
                break;


            case "search for album":

                if (ApplicationSettings.IsTouchEnabled())
                {
                    TouchSearchPanelScript.Instance().ShowDialog("Search For Album", TouchSearchPanelScript.SearchTypes.Album);
                }
                else
                {
                    SearchEntryPanelScript.Instance().ShowDialog("Search For Album", SearchEntryPanelScript.SearchTypes.Album);
                }
                CloseDialog(false);

                break;

            case "search for artist":

                if (ApplicationSettings.IsTouchEnabled())
                {
                    TouchSearchPanelScript.Instance().ShowDialog("Search For Artist", TouchSearchPanelScript.SearchTypes.Artist);
                }
                else
                {
                    SearchEntryPanelScript.Instance().ShowDialog("Search For Artist", SearchEntryPanelScript.SearchTypes.Artist);
                }

                CloseDialog(false);
                break;

            case "search for genre":

                if (ApplicationSettings.IsTouchEnabled())
                {
                    TouchSearchPanelScript.Instance().ShowDialog("Search For Genre", TouchSearchPanelScript.SearchTypes.Genre);
                }
                else
                {
                    SearchEntryPanelScript.Instance().ShowDialog("Search For Genre", SearchEntryPanelScript.SearchTypes.Genre);
                }

                CloseDialog(false);
                break;





            case "clear queue":
                // Empties the queue through the queue panel and then closes the menu.
                QueuePanelScript.Instance().ClearQueue();
                CloseDialog(false);
                break;

            case "remove song":
                  // Acts on the song that is currently playing, so a current song must be set.
                  ApplicationSettings.AddIgnoreFile(ApplicationSettings.CurrentSong.FileName, true);
                  CloseDialog(false);
                  break;

            case "remove album":
                ApplicationSettings.AddIgnoreAlbum(ApplicationSettings.CurrentSong.AlbumName, true);
                CloseDialog(false);
                break;

            default:
                // The label reads like 0. Queue Play List "Rock", which becomes the lowercased
                // title queue play list "rock".
                if (title.ToLower().StartsWith("queue play list"))
                {
                    //  queue all the songs on the selected play list
                    ApplicationSettings.WriteLog(string.Format("Queuing Play List: {0}",p_buttonName));

                    //  extract the play list name from the menu option text
                    playListName = p_menuTitle.Substring(p_menuTitle.IndexOf("\"") + 1);
                    // The name is taken from the original-case label: text after the first quote
                    // gives Rock", and dropping the last character leaves Rock, which is the
                    // PlayLists key.
                    playListName = playListName.Substring(0, playListName.Length - 1);
                    // Each entry is a file name that is looked up in Mp3Cache in lowercase.
                    songList = ApplicationSettings.PlayLists[playListName];
                    foreach (string song in songList)
                    {

                        // Reset for each song. A song missing from the cache or from the album
                        // list is skipped.
                        queueItem = null;
                        // Cleared for every song so values from the previous entry do not carry
                        // over.
                        songNumber = 0;
                        if (ApplicationSettings.Mp3Cache.ContainsKey(song.ToLower()) && ApplicationSettings.Mp3Cache[song.ToLower()].ParentAlbum != null)
                        {
                            // Album and song numbers are stored from one and turned into indexes
                            // from zero, so album 3, song 5 gives indexes 2 and 4.
                            albumNumber = ApplicationSettings.Mp3Cache[song.ToLower()].ParentAlbum.AlbumNumber - 1;
                            songNumber =  ApplicationSettings.Mp3Cache[song.ToLower()].SongNumber - 1;

                        }
                        else
                        {
                            // A song missing from the cache or without a parent album is skipped,
                            // and the rest of the list is still queued.
                            continue;
                        }

                        //  make sure the number populates an album
                        if ((albumNumber >= 0) && (albumNumber <= ApplicationSettings.NumericAlbumList.Count))
                        {
                            //  valid entry put it in the queue
                            queueItem = new QueueItem();
                            // The album is picked by its position in NumericAlbumList, not by a
                            // search on its number.
                            queueItem.Mp3Album = ApplicationSettings.NumericAlbumList[albumNumber];
                     
                            //  see if the song is valid
                            if (songNumber >= 0 && songNumber <= queueItem.Mp3Album.SongList.Count)
                            {
                                queueItem.Mp3File = queueItem.Mp3Album.SongList[songNumber];

                                //  retrieve the mp3 data for the file
                                if (queueItem.Mp3File.Mp3Data == null)
                                {
                                    // Tag data is read from the file the first time the song is
                                    // queued and kept on the file object for later use.
                                    queueItem.Mp3File.Mp3Data = ApplicationSettings.GetMp3TagFromFile(queueItem.Mp3File.FileName);
                                }

                                ApplicationSettings.SongQueue.Add(queueItem);
                            }
                            else
                            {
                                // A song index out of range ends the whole method: songs already
                                // added stay queued, but the queue panel is not redrawn and the
                                // menu stays open.
                                return;
                            }
                        }
                        else
                        {
                            // An album index out of range ends the method in the same way, keeping
                            // songs already queued but skipping the redraw and close.
                            return;
                        }
                    }

                    //  redraw the queue
                    QueuePanelScript.Instance().PopulateQueuePanel();
                    // Reached only when every entry was queued or skipped.
                    CloseDialog(false);
                }
                break;
        }
    }

    //-------------------------------------------------------------
    // Add a Button to the list of buttons on the current menu
    //-------------------------------------------------------------
    private void AddButton(string p_buttonText, int p_buttonNumber)
    {
        GameObject newButton = null;
        Button buttonScript = null;

        newButton = Instantiate(ButtonPrefab);
        // The name is the bare number, which ButtonClicked compares with the digit from a key
        // press; the label becomes, for example, "2. Search".
        newButton.name = p_buttonNumber.ToString();
        newButton.GetComponentInChildren<Text>().text = string.Format("{0}. {1}", p_buttonNumber,p_buttonText);
        buttonScript = newButton.GetComponent<Button>();
        // The name is read when the button is clicked, so each button reports its own number.
        buttonScript.onClick.AddListener(() => ButtonClicked(newButton.name));
        newButton.transform.SetParent(MenuContent);
        // SetParent keeps the world transform, so the local scale is reset to one.
        newButton.transform.localScale = new Vector3(1, 1, 1);
    }


    //-------------------------------------------------------------
    // Check to see if any options should NOT be shown.
    //-------------------------------------------------------------
    private bool ShowMenu(string p_menu)
    {
        //  by default we will show all menu options, but there
        // may be some instances where a manufacturer may want to
        // disable some options.
        // EXAMPLE: we are show how to create a game that uses
        // the juke box mp3 cache to display and play the songs but
        // we want to restrict browsing of music.  so would could only allow
        // songs to be played from the top10 list.
        // (additional coding would have to be done to make sure
        // that the user could not change settings or setup keys)
        if (ApplicationSettings.Settings.ContainsKey(p_menu.ToLower()) )
        {
            // Settings are looked up with a lowercased key such as "mainmenu.search"; only a value
            // of "false", in any case, hides the option, and a missing key or any other value
            // shows it.
            if (ApplicationSettings.Settings[p_menu.ToLower()].ToLower() == "false")
            {
                return false;
            }
        }

        return true;
    }



    //-------------------------------------------------------------
    // Create the buttons for the Main Menu
    //-------------------------------------------------------------
    public void CreateMainMenu()
    {
        // Only options that are shown take a number, so the list has no gaps: with Search and
        // Setup Keys hidden, the rest are 1 to 3 and Quit stays at 9.
        int x  = 1;
        ClearMenuOptions();
        TitleBarText.text = "Main Menu";

        if (ShowMenu("MainMenu.GotoCurrentAlbum"))        { AddButton("Goto Current Album", x++); }
        if (ShowMenu("MainMenu.MostPopularSongs"))        { AddButton("Most Popular Songs", x++); }
        if (ShowMenu("MainMenu.Search"))                  { AddButton("Search", x++); }
        if (ShowMenu("MainMenu.SetupKeys"))               { AddButton("Setup Keys", x++); }
        if (ShowMenu("MainMenu.AdvancedOptions"))         { AddButton("Advanced Options", x++); }
        if (ShowMenu("MainMenu.Quit"))                    { AddButton("Quit Simple JukeBox", 9); }
    }

    //-------------------------------------------------------------
    // Create the buttons for the Search Menu
    //-------------------------------------------------------------
    public void CreateSearchMenu()
    {
        int x = 1;
        ClearMenuOptions();
        TitleBarText.text = "Search Menu";

        if (ShowMenu("SearchMenu.SearchForSong")) { AddButton("Search For Song", x++); }
        if (ShowMenu("SearchMenu.SearchForAlbum")) { AddButton("Search For Album", x++); }
        if (ShowMenu("SearchMenu.SearchForArtist")) { AddButton("Search For Artist", x++); }
        if (ShowMenu("SearchMenu.SearchForGenre")) { AddButton("Search For Genre", x++); }
        

        // Back is added without a settings check, so it can never be hidden.
        AddButton("Back To Main", 9);
    }


    //-------------------------------------------------------------
    // Create the buttons for the Advanced Menu
    //-------------------------------------------------------------
    public void CreateAdvancedMenu()
    {
        int x = 1;
        ClearMenuOptions();
        TitleBarText.text = "Advanced Options";

        if (ShowMenu("AdvancedMenu.ClearQueue")) { AddButton("Clear Queue", x++); }
        if (ShowMenu("AdvancedMenu.QueuePlayList")) { AddButton("Queue Play List", x++); }
        if (ShowMenu("AdvancedMenu.CacheOptions")) { AddButton("Cache Options", x++); }
        if (ShowMenu("AdvancedMenu.RemoveSong")) { AddButton("Remove Song", x++); }
        if (ShowMenu("AdvancedMenu.RemoveAlbum")) { AddButton("Remove Album", x++); }
        AddButton("Back To Main", 9);
    }

    //-------------------------------------------------------------
    // Create the buttons for the Cache Menu
    //-------------------------------------------------------------
    public void CreateCacheMenu()
    {
        int x = 1;
        ClearMenuOptions();
        TitleBarText.text = "Cache";

        if (ShowMenu("CacheMenu.RebuildCache")) { AddButton("Rebuild Cache (Causes Restart)", x++); }
        AddButton("Back To Advanced", 9);
    }

    //-------------------------------------------------------------
    // Create the buttons for the Play List Menu
    //-------------------------------------------------------------
    public void CreatePlayListMenu()
    {
        // Play lists are numbered from 0, so up to ten lists match the digit keys 0 to 9 and any
        // further lists are not shown.
        int x = 0;
        List<string> playLists = new List<string>();

        ClearMenuOptions();
        TitleBarText.text = "Queue Play List";

        // The dictionary keys are copied into a list so they can be indexed; the button order
        // follows the dictionary's enumeration order.
        foreach(string list in ApplicationSettings.PlayLists.Keys)
        {
            playLists.Add(list);
        }

        if (playLists.Count == 0)
        {
            // With no play lists there is only a Back button; when lists exist, no Back button is
            // added.
            AddButton("Back To Main", 9);
            return;
        }
        else
        {
            for (; x < 10; x++)
            {
                if (x < playLists.Count)
                {
                    AddButton(string.Format("Queue Play List \"{0}\"", playLists[x]), x);
                }
                else
                {
                    return;
                }
            }
        }
    }

    //-------------------------------------------------------------
    // Destroy the buttons on the menu so they can be replaced
    //-------------------------------------------------------------
    void ClearMenuOptions()
    {
        // Destroy is deferred to the end of the frame, so the old children stay in childCount
        // until then.
        for (int x = MenuContent.transform.childCount - 1; x >= 0; x--)
        {
            GameObject child = MenuContent.transform.GetChild(x).gameObject;
            Destroy(child);
        }
    }


    // Update is called once per frame
    public void Update()
    {
        Vector3 currentScale;
        float scaleSize = 0;

        //-------------------------------------------------------------
        //  Spin down if we are exiting the menu
        //-------------------------------------------------------------
        if (m_closeDialog)
        {
            // The shrink acts on the transform of the object that holds the cached instance, not
            // on DialogObject.
            currentScale = m_dialog.transform.localScale;
            scaleSize = currentScale.x;
            // Each frame takes 0.05 off the scale with no frame-time factor, so going from 1 to
            // below zero takes about 21 frames whatever the frame rate.
            if (scaleSize < 0)
            {
                // The scale is restored before the panel is hidden so the next ShowDialog opens at
                // full size.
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

        //-------------------------------------------------------------
        //  the escape key should cancel the menu 
        //-------------------------------------------------------------
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.EscapeKey))
        {
            // Escape only starts the shrink; pressing it again during the shrink just sets the
            // same flag again.
            if (Instance().IsMenuShowing())
            {
                Instance().CloseDialog(false);
            }
        }


        //-------------------------------------------------------------
        //  key assignments, only while the menu shows
        //-------------------------------------------------------------
        if (!Instance().IsMenuShowing())
        {
            // Digit keys are ignored while the menu is hidden, including after a shrink that has
            // just finished.
            return;
        }
        // Each stored key setting is cast to KeyCode and tested separately, so several digits
        // released in the same frame are each handled in turn.
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.ZeroKey)) { HandleKeyPress(ApplicationSettings.ZeroKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.OneKey)) { HandleKeyPress(ApplicationSettings.OneKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.TwoKey)) { HandleKeyPress(ApplicationSettings.TwoKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.ThreeKey)) { HandleKeyPress(ApplicationSettings.ThreeKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.FourKey)) { HandleKeyPress(ApplicationSettings.FourKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.FiveKey)) { HandleKeyPress(ApplicationSettings.FiveKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.SixKey)) { HandleKeyPress(ApplicationSettings.SixKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.SevenKey)) { HandleKeyPress(ApplicationSettings.SevenKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.EightKey)) { HandleKeyPress(ApplicationSettings.EightKey); }
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.NineKey)) { HandleKeyPress(ApplicationSettings.NineKey); }
    }
}

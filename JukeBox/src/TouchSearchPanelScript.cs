/*
 * Provides an on-screen keyboard panel for searching the album list. Start builds one button per
 * character; each click passes "letter;" to HandleInput, which appends to the static CurrentInput
 * and raises a search flag. Update starts a PerformSearch coroutine only when that flag is set and
 * no search is running, and it also drives the slide animation. PerformSearch passes CurrentInput
 * to AlbumListPanelScript.FilterList in the slot that matches SearchType, then repopulates the
 * panels. The panel slides up from a hidden height on ShowDialog and back down before hiding,
 * using positions captured once in static fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen keyboard that edits a shared search string and refilters the album list for the chosen
/// field.
/// </summary>
public class TouchSearchPanelScript : MonoBehaviour
{
    public enum SlideDirections
    {
        None,
        Up,
        Down
    }

    /// <summary>
    /// None has no case in PerformSearch, so a search run while it is set refilters nothing and
    /// only clears the busy flag.
    /// </summary>
    public enum SearchTypes
    {
        None,
        Song,
        Album,
        Artist,
        Genre
    }

    /// <summary>
    /// One button is made per character, in this order.
    /// </summary>
    private const string VALID_INPUT_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 -!@#$%^&*(){}";

    public Text SearchTitleLabel;
    public Text CurrentTextLabel;

    public GameObject DialogObject;

    public Button CloseButton;

    public GameObject InputButtonPrefab;
    public Transform InputButtonPanel;

    static TouchSearchPanelScript m_dialog = null;

    SlideDirections SlideDirection;
    /// <summary>
    /// Static and set on each ShowDialog, so the last chosen field stays in force for later
    /// searches and scene loads.
    /// </summary>
    public static SearchTypes SearchType = SearchTypes.None;

    /// <summary>
    /// Static, so typed text is kept between openings and scene loads.
    /// </summary>
    public static string CurrentInput = string.Empty;

    /// <summary>
    /// Static pair: the first asks for a search, the second marks one in progress, so a request
    /// made mid-search is kept until the running one ends.
    /// </summary>
    static bool m_performSearch = false;
    static bool m_searching = false;

    private static float hiddenPos = 0;
    private static float showingPos = 0;

    public static TouchSearchPanelScript Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(TouchSearchPanelScript)) as TouchSearchPanelScript;
            if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active TouchSearchPanelScript script on a GameObject in your scene.");
        }

        return m_dialog;
    }

    private void SavePositions()
    {
        // The first call takes the current y as the resting height; for example, a panel height of
        // 300 gives -600 + 150 - 10 = -460 as the hidden start.
        if (hiddenPos == 0)
        {
            showingPos = DialogObject.transform.localPosition.y;
            hiddenPos = 0 - 600 + DialogObject.GetComponent<RectTransform>().rect.height / 2f - 10;
        }
    }

    public void ShowDialog(string p_title, SearchTypes p_searchType)
    {
        SavePositions();
        // Each show restarts from x 0 at the hidden height, so the slide always begins below the
        // screen even if the panel was left elsewhere.
        DialogObject.transform.localPosition = new Vector3(0, hiddenPos);
        DialogObject.SetActive(true);
        SlideDirection = SlideDirections.Up;

        SearchTitleLabel.text = p_title;
        SearchType = p_searchType;

        // Reopening with text already typed reruns the search for the new search type.
        if (CurrentInput != string.Empty)
        {
            m_performSearch = true;
        }

        DialogObject.transform.SetAsLastSibling();
    }

    public void CloseDialog(bool p_closeQuick)
    {
        SavePositions();
        if (p_closeQuick)
        {
            DialogObject.SetActive(false);
        }
        else
        {
            SlideDirection = SlideDirections.Down;
        }
    }

    public bool IsShowing()
    {
        // True as soon as the panel is active, including while it is still sliding in or out.
        return DialogObject.activeSelf;
    }

    void Start()
    {
        // Shows any text kept in the static input from an earlier opening.
        CurrentTextLabel.text = CurrentInput;

        PopulateButtonPanel();
    }

    public void PopulateButtonPanel()
    {
        GameObject button = null;

        // Old buttons are removed before refilling. Destroy takes effect at frame end, and the
        // loop runs backwards so the indices stay valid.
        for (int i = InputButtonPanel.transform.childCount - 1; i >= 0; i--)
        {
            GameObject objectToDestroy = InputButtonPanel.transform.GetChild(i).gameObject;
            Destroy(objectToDestroy);
        }

        foreach (char letter in VALID_INPUT_CHARS)
        {
            string charLetter = letter.ToString();
            button = Instantiate(InputButtonPrefab);
            button.GetComponent<Button>().GetComponentInChildren<Text>().text = charLetter;
            // charLetter is a new local each pass so every lambda keeps its own letter; the empty
            // command part still gives two items after the split.
            button.GetComponent<Button>().onClick.AddListener(() => { ButtonClick(string.Format("{0};", charLetter)); });

            button.transform.localScale = new Vector3(1, 1, 1);
            // Scale is set before parenting here, so SetParent keeps the local values.
            button.transform.SetParent(InputButtonPanel, false);
        }
    }

    public void ButtonClick(string p_input)
    {
        string[] inputs = null;

        inputs = p_input.Split(';');

        if (inputs.Length == 2)
        {
            HandleInput(inputs[0], inputs[1]);
        }
    }

    public void HandleInput(string p_input, string p_command)
    {
        ApplicationSettings.WriteLog(string.Format("Touch Search, Handing Input: {0}, Command: {1}", p_input, p_command));

        // A command-only input such as ";cancel" leaves the text unchanged and does not start a
        // search from here.
        if (p_input != string.Empty)
        {
            CurrentInput += p_input;
            CurrentTextLabel.text = CurrentInput;
            m_performSearch = true;
        }

        // Only "cancel" is recognised. Character buttons send an empty command, which matches no
        // case.
        switch (p_command.ToLower())
        {
            case "cancel":
                ClearCharacter();
                break;
        }
    }

    /// <summary>
    /// Removes the last character; on empty input it only refreshes and searches again.
    /// </summary>
    public void ClearCharacter()
    {
        // For example, "AB" becomes "A" and "A" becomes empty.
        if (CurrentInput.Length > 1)
        {
            CurrentInput = CurrentInput.Substring(0, CurrentInput.Length - 1);
        }
        else if (CurrentInput.Length == 1)
        {
            CurrentInput = string.Empty;
        }

        CurrentTextLabel.text = CurrentInput;

        m_performSearch = true;
    }

    void Update()
    {
        // Escape closes SearchEntryPanelScript's dialog when that one is showing; it does not act
        // on this panel.
        if ((Input.GetKeyUp((KeyCode)ApplicationSettings.EscapeKey)) && (SearchEntryPanelScript.Instance().IsShowing()))
        {
            SearchEntryPanelScript.Instance().CloseDialog(false);
        }

        // CancelKey is checked every frame, whether or not this panel is showing.
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.CancelKey))
        {
            ClearCharacter();
        }

        // Only one search runs at a time; input arriving mid-search sets the flag again and runs
        // once it ends.
        if ((m_performSearch) && (!m_searching))
        {
            m_performSearch = false;
            StartCoroutine(PerformSearch());
        }

        // Both slides move at GetAnimationSpeed(600) units per second, scaled by frame time.
        switch (SlideDirection)
        {
            case SlideDirections.None:
                break;
            case SlideDirections.Up:
                if (DialogObject.transform.localPosition.y < showingPos)
                {
                    DialogObject.transform.localPosition = Vector3.MoveTowards(DialogObject.transform.localPosition,
                        new Vector3(DialogObject.transform.localPosition.x, showingPos), ApplicationSettings.GetAnimationSpeed(600) * Time.deltaTime);
                }
                else
                {
                    SlideDirection = SlideDirections.None;
                }
                break;
            case SlideDirections.Down:
                if (DialogObject.transform.localPosition.y > hiddenPos)
                {
                    DialogObject.transform.localPosition = Vector3.MoveTowards(DialogObject.transform.localPosition, 
                        new Vector3(DialogObject.transform.localPosition.x, hiddenPos), ApplicationSettings.GetAnimationSpeed(600) * Time.deltaTime);
                }
                else
                {
                    // Once the hidden height is reached, the panel is deactivated through the
                    // quick close path.
                    SlideDirection = SlideDirections.None;
                    CloseDialog(true);
                }
                break;
        }
    }

    IEnumerator PerformSearch()
    {
        m_searching = true;

        // Waits a frame so the updated text label draws before the filter work.
        yield return null;

        // The text goes in the first, second, third or fourth FilterList slot for song, album,
        // artist or genre, with the other slots empty.
        switch (SearchType)
        {
            case SearchTypes.Song:
                AlbumListPanelScript.Instance().FilterList(CurrentInput, string.Empty, string.Empty, string.Empty);
                AlbumListPanelScript.Instance().PopulatePanels();
                break;
            case SearchTypes.Album:
                AlbumListPanelScript.Instance().FilterList(string.Empty, CurrentInput, string.Empty, string.Empty);
                AlbumListPanelScript.Instance().PopulatePanels();
                break;
            case SearchTypes.Artist:
                AlbumListPanelScript.Instance().FilterList(string.Empty, string.Empty, CurrentInput, string.Empty);
                AlbumListPanelScript.Instance().PopulatePanels();
                break;
            case SearchTypes.Genre:
                AlbumListPanelScript.Instance().FilterList(string.Empty, string.Empty, string.Empty, CurrentInput);
                AlbumListPanelScript.Instance().PopulatePanels();
                break;
        }

        // Clearing this lets Update start any search that was requested while this one ran.
        m_searching = false;
    }
}

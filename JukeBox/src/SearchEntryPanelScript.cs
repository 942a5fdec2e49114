/*
 * Runs a sliding search panel where text is entered by scrolling a wheel of characters. The page
 * keys move through VALID_INPUT_CHARS, accept appends the centre character to the static
 * CurrentInput, and cancel removes the last one. Each change sets a flag, and Update then starts
 * the PerformSearch coroutine, which filters the album list on the field chosen by SearchType.
 * ShowDialog places the panel at its hidden height, and Update slides it up; a slow close slides
 * it down, then deactivates it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SearchEntryPanelScript : MonoBehaviour
{
    /// <summary>
    /// This string sets the wheel order, and GetChar and the scroll methods wrap around its ends.
    /// </summary>
    private const string VALID_INPUT_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 -!@#$%^&*(){}";
    public Text SearchTitleLabel;
    public Text CurrentTextLabel;
    public Text CenterTextLabel;
    public Text Left1TextLabel;
    public Text Left2TextLabel;
    public Text Right1TextLabel;
    public Text Right2TextLabel;
    public Text InstructionsTextLabel;
    public GameObject DialogObject;
    public enum SearchTypes
    {
        None, Song, Album, Artist, Genre
    }

    /// <summary>
    /// Index of the centre character, kept between 0 and Length-1 by the scroll methods.
    /// </summary>
    private static int m_currentChar;
    /// <summary>
    /// Static, so typed text survives closing the panel; reopening with text searches again.
    /// </summary>
    public static string CurrentInput = string.Empty;
    private static SearchEntryPanelScript m_dialog;

    public static SearchTypes SearchType;
    /// <summary>
    /// Requests a search on the next Update; a request made while a search runs stays set and
    /// starts once that search ends.
    /// </summary>
    private static bool m_performSearch;
    private static bool m_searching;

    public enum SlideDirections
    {
        None, Up, Down
    }
    private SlideDirections SlideDirection;
    /// <summary>
    /// Measured once by SavePositions; 0 means the positions are not measured yet.
    /// </summary>
    private static float hiddenPos;
    private static float showingPos;

    public static SearchEntryPanelScript Instance()
    {
        if (!m_dialog)
        {
            // Find one if one isn't set yet
            m_dialog = FindObjectOfType(typeof (SearchEntryPanelScript)) as SearchEntryPanelScript;
            // If there isn't one there, you forgot to attach it
            if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active SearchEntryPanelScript script on a GameObject in your scene.");
        }
        return m_dialog;
    }


    /// <summary>
    /// Records the panel's resting y as the showing position before anything moves it; a panel 200
    /// high gives a hidden y of -600 + 100 - 10 = -510.
    /// </summary>
    private void SavePositions()
    {
        if (hiddenPos == 0)
        {
            showingPos = DialogObject.transform.localPosition.y;
            hiddenPos = (-600) + (DialogObject.GetComponent<RectTransform>().rect.height / 2) - 10;
        }
    }

    /// <summary>
    /// SavePositions must run before the panel is moved down, or the hidden y would be recorded as
    /// the showing one. The wheel restarts at index 0, and SetAsLastSibling draws the panel above
    /// its siblings.
    /// </summary>
    public void ShowDialog(string p_title, SearchTypes p_searchType)
    {
        SavePositions();
        DialogObject.transform.localPosition = new Vector3(0f, hiddenPos, 0f);
        DialogObject.SetActive(true);
        SlideDirection = SlideDirections.Up;
        SearchTitleLabel.text = p_title;
        SearchType = p_searchType;
        m_currentChar = 0;

        // Existing text is searched again under the new SearchType as soon as the panel opens.
        if (CurrentInput != string.Empty)
        {
            m_performSearch = true;
        }

        SetLetters();
        DialogObject.transform.SetAsLastSibling();
    }
    /// <summary>
    /// A slow close only sets the slide direction; Update calls this again with true once the panel
    /// reaches hiddenPos.
    /// </summary>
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
        return DialogObject.activeSelf;
    }

    private void SetLetters()
    {
        CenterTextLabel.text = VALID_INPUT_CHARS.Substring(m_currentChar, 1);
        Left1TextLabel.text = GetChar(-1);
        Left2TextLabel.text = GetChar(-2);
        Right1TextLabel.text = GetChar(1);
        Right2TextLabel.text = GetChar(2);
    }

    /// <summary>
    /// Wraps at most once. With the centre at index 0, an offset of -2 gives 50 - 2 = 48, which is
    /// enough for the ±2 offsets used here.
    /// </summary>
    private string GetChar(int p_position)
    {
        int _charPos = 0;

        _charPos = m_currentChar + p_position;

        if (_charPos < 0)
        {
            _charPos = VALID_INPUT_CHARS.Length + _charPos;
        }
        else if (_charPos > VALID_INPUT_CHARS.Length - 1)
        {
            _charPos = _charPos - VALID_INPUT_CHARS.Length;
        }

        return VALID_INPUT_CHARS.Substring(_charPos, 1);
    }

    // Use this for initialization
    private void Start()
    {
        SetLetters();
        CurrentTextLabel.text = CurrentInput;
    }

    public void ScrollRight()
    {
        m_currentChar++;

        if (m_currentChar > VALID_INPUT_CHARS.Length - 1)
        {
            m_currentChar = 0;
        }

        SetLetters();
    }

    public void ScrollLeft()
    {
        m_currentChar--;

        if (m_currentChar < 0)
        {
            m_currentChar = VALID_INPUT_CHARS.Length - 1;
        }

        SetLetters();
    }

    public void AcceptCharacter()
    {
        CurrentInput += VALID_INPUT_CHARS.Substring(m_currentChar, 1);
        CurrentTextLabel.text = CurrentInput;
        m_performSearch = true;
    }

    /// <summary>
    /// With empty input nothing is removed, but a search is still requested.
    /// </summary>
    public void ClearCharacter()
    {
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

    // Update is called once per frame
    private void Update()
    {
        // Only escape checks IsShowing; scrolling, accept and cancel are read whenever this
        // component updates.
        if (Input.GetKeyUp((KeyCode)ApplicationSettings.EscapeKey) && Instance().IsShowing())
        {
            Instance().CloseDialog(false);
        }

        if (Input.GetKeyUp((KeyCode)ApplicationSettings.NextPageKey))
        {
            ScrollRight();
        }

        if (Input.GetKeyUp((KeyCode)ApplicationSettings.PreviousPageKey))
        {
            ScrollLeft();
        }

        if (Input.GetKeyUp((KeyCode)ApplicationSettings.AcceptKey))
        {
            AcceptCharacter();
        }

        if (Input.GetKeyUp((KeyCode)ApplicationSettings.CancelKey))
        {
            ClearCharacter();
        }

        // Clearing the flag before starting the coroutine means one request gives exactly one
        // search.
        if (m_performSearch && !m_searching)
        {
            m_performSearch = false;
            StartCoroutine(PerformSearch());
        }

        switch (SlideDirection)
        {
            case SlideDirections.None:
                break;
            case SlideDirections.Up:
                // MoveTowards limits each step to speed × deltaTime and never passes the target,
                // so the panel stops exactly at showingPos.
                if (DialogObject.transform.localPosition.y < showingPos)
                {
                    DialogObject.transform.localPosition = Vector3.MoveTowards(DialogObject.transform.localPosition,
                        new Vector3(DialogObject.transform.localPosition.x, showingPos),
                        ApplicationSettings.GetAnimationSpeed(600) * Time.deltaTime);
                }
                else
                {
                    SlideDirection = SlideDirections.None;
                }
                break;
            case SlideDirections.Down:
                Debug.Log("DialogObject.transform.localPosition.y = " + DialogObject.transform.localPosition.y);
                // Once the panel reaches hiddenPos, the slide stops and the panel is deactivated.
                if (DialogObject.transform.localPosition.y > hiddenPos)
                {
                    DialogObject.transform.localPosition = Vector3.MoveTowards(DialogObject.transform.localPosition,
                        new Vector3(DialogObject.transform.localPosition.x, hiddenPos),
                        ApplicationSettings.GetAnimationSpeed(600) * Time.deltaTime);
                }
                else
                {
                    SlideDirection = SlideDirections.None;
                    CloseDialog(true);
                }
                break;
        }
    }

    /// <summary>
    /// Waits one frame, then puts CurrentInput into the FilterList slot for the chosen type and
    /// rebuilds the panels; SearchTypes.None changes nothing.
    /// </summary>
    private IEnumerator PerformSearch()
    {
        m_searching = true;
        yield return null;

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

        m_searching = false;
    }
}

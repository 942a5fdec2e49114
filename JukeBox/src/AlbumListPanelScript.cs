/*
 * Drives a two-column album browser that shows four albums at a time from a filtered list and
 * pages through it two albums at a time. FilterList builds ApplicationSettings.FilteredAlbumList,
 * CreateAlbumPanels builds six panel objects, and PopulatePanels fills the first four. FlipLeft
 * and FlipRight load the two spare panels with the incoming column and start a flip, which Update
 * animates and then completes by rotating the panel list. GotoAlbum sets a target that Update
 * reaches through repeated flips; it then calls HighlightAlbum, which dims every panel except the
 * chosen one. All state is static, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbumListPanelScript : MonoBehaviour
{
    /// <summary>
    /// World x coordinate the moving column slides to during a flip. FlipLeft and FlipRight set it
    /// to the x of the opposite column, and Update compares against it to detect the end of the
    /// flip.
    /// </summary>
    private static float m_target;
    private const int PANEL_COUNT = 6;

    /// <summary>
    /// 1-based position in FilteredAlbumList of the last slot in the right column, so 4 means
    /// albums 1 to 4 are shown. It counts slots rather than albums, rises by 2 after a left flip,
    /// and falls by 2 after a right flip (by 1 when it is odd).
    /// </summary>
    public static int CurrentAlbumNumber = 4;

    /// <summary>
    /// The moving column is enlarged to 1.02 while it passes over the other column, and is reset to
    /// normal scale when the flip ends.
    /// </summary>
    private Vector3 m_panelMoveScale = new Vector3(1.02f, 1.02f, 1.02f);
    private Vector3 m_panelNormalScale = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Values of m_flipPanels; 0 means no flip is running. Both flip methods ignore calls while it
    /// is 1 or 2.
    /// </summary>
    private const int FLIP_LEFT = 1;
    private const int FLIP_RIGHT = 2;

    /// <summary>
    /// Seconds of key holding between two song-list scroll steps.
    /// </summary>
    private const float SCROLL_SONGS_SPEED = 0.05f;

    private static AlbumListPanelScript m_dialog = null;
    /// <summary>
    /// The list order is the layout: 0 and 1 are the left column's top and bottom, 2 and 3 the
    /// right column's, and 4 and 5 are spares. Update rotates the list after each flip to keep this
    /// true.
    /// </summary>
    private static List<GameObject> m_panelList = new List<GameObject>();
    /// <summary>
    /// Slot count GotoAlbum wants CurrentAlbumNumber to reach; 0 means no navigation is pending.
    /// While it is above 0, Update flips ten times faster.
    /// </summary>
    private static int m_targetAlbumNumber = 0;
    private static int m_flipPanels = 0;
    /// <summary>
    /// Overwritten from settings in CreateAlbumPanels.
    /// </summary>
    private static float m_flipSpeed = 1600f;
    /// <summary>
    /// Fraction of the content panel's width and height by which each column and row is offset from
    /// its centre.
    /// </summary>
    private static float m_panelSpacing = .24f;
    public GameObject AlbumItemPrefab;
    public GameObject DialogObject;
    public Transform AlbumListContentPanel;
    public UnityEngine.UI.Text FilterListLabel;
    /// <summary>
    /// Panel whose song list the page keys scroll; set only by HighlightAlbum.
    /// </summary>
    private static AlbumPanelScript m_selectedPanel = null;
    /// <summary>
    /// Normalized scroll step, derived from the selected panel's item count.
    /// </summary>
    private static float m_scrollSpeed = 0;
    /// <summary>
    /// Time accumulated since the last scroll step; both page keys add to it.
    /// </summary>
    private static float m_lastTime = 0f;

    /// <summary>
    /// Returns the cached instance, searching the scene on first use. When none exists it logs and
    /// returns null, and the search is repeated on the next call.
    /// </summary>
    public static AlbumListPanelScript Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(AlbumListPanelScript)) as AlbumListPanelScript;
            if (!m_dialog)
            {
                ApplicationSettings.WriteLog("There needs to be one active AlbumListPanelScript script on a GameObject in your scene.");
            }

        }

        return m_dialog;
    }

    /// <summary>
    /// Rebuilds FilteredAlbumList from NumericAlbumList in the same order and rewrites
    /// FilterListLabel. With all four arguments empty, every album is kept. Otherwise an album is
    /// kept if any non-empty criterion matches as a case-insensitive substring: the album name, or
    /// any song title, artist or genre. Unused criteria must be passed as empty strings, since they
    /// are compared with string.Empty and p_album is trimmed. The panels are not touched; they show
    /// the new list only after PopulatePanels or CreateAlbumPanels runs.
    /// </summary>
    public void FilterList(string p_song, string p_album, string p_artist, string p_genre)
    {
        ApplicationSettings.FilteredAlbumList.Clear();
        bool l_found = false;

        // Resets paging to the first view, which is the one PopulatePanels shows.
        CurrentAlbumNumber = 4;

        MainSceneScript.AlbumNumber = string.Empty;
        MainSceneScript.InputString = string.Empty;

        foreach (Mp3Album item in ApplicationSettings.NumericAlbumList)
        {
            // Album text that is blank or only whitespace is not used as an album criterion,
            // because Trim leaves it empty.
            if (p_song == string.Empty && p_album == string.Empty && p_artist == string.Empty && p_genre == string.Empty)
            {
                ApplicationSettings.FilteredAlbumList.Add(item);
            }
            else if (p_album.Trim() != string.Empty && item.AlbumName.ToLower().Contains(p_album.ToLower()))
            {
                ApplicationSettings.FilteredAlbumList.Add(item);
            }
            else
            {
                // Criteria are combined with OR. A failed song search falls through to artist and
                // then genre, and any hit adds the album once and skips the remaining checks
                // through continue.
                if (p_song != string.Empty)
                {
                    l_found = false;
                    foreach (Mp3File song in item.SongList)
                    {
                        if (song.SongTitle.ToLower().Contains(p_song.ToLower()))
                        {
                            ApplicationSettings.FilteredAlbumList.Add(item);
                            l_found = true;
                            break;
                        }
                    }

                    if (l_found)
                        continue;
                }

                if (p_artist != string.Empty)
                {
                    l_found = false;
                    foreach (Mp3File song in item.SongList)
                    {
                        if (song.Artist.ToLower().Contains(p_artist.ToLower()))
                        {
                            ApplicationSettings.FilteredAlbumList.Add(item);
                            l_found = true;
                            break;
                        }
                    }

                    if (l_found)
                        continue;
                }

                if (p_genre != string.Empty)
                {
                    l_found = false;
                    foreach (Mp3File song in item.SongList)
                    {
                        if (song.Genre.ToLower().Contains(p_genre.ToLower()))
                        {
                            ApplicationSettings.FilteredAlbumList.Add(item);
                            l_found = true;
                            break;
                        }
                    }

                    if (l_found)
                        continue;
                }

            }

        }

        if (FilterListLabel != null)
        {
            // The label names only the first non-empty criterion in the order song, album, artist,
            // genre, even when several were given; {1} is the number of albums kept.
            if (p_song != string.Empty)
            {
                FilterListLabel.text = string.Format("Showing {1} Albums that has \"{0}\" in the Song title.  Press CANCEL to clear filter.", p_song, ApplicationSettings.FilteredAlbumList.Count);
            }
            else if (p_album != string.Empty)
            {
                FilterListLabel.text = string.Format("Showing {1} Albums that has \"{0}\" in the Album name.  Press CANCEL to clear filter.", p_album, ApplicationSettings.FilteredAlbumList.Count);
            }
            else if (p_artist != string.Empty)
            {
                FilterListLabel.text = string.Format("Showing {1} Albums that has \"{0}\" in the Artist name.  Press CANCEL to clear filter.", p_artist, ApplicationSettings.FilteredAlbumList.Count);
            }
            else if (p_genre != string.Empty)
            {
                FilterListLabel.text = string.Format("Showing {1} Albums that has \"{0}\" in the Genre name.  Press CANCEL to clear filter.", p_genre, ApplicationSettings.FilteredAlbumList.Count);
            }
            else
            {
                FilterListLabel.text = string.Empty;
            }

        }

    }

    /// <summary>
    /// Replaces every child of AlbumListContentPanel with six new panels, laid out as two columns
    /// of two plus two hidden spares, and fills them. This must run before PopulatePanels, FlipLeft
    /// or FlipRight, which index m_panelList[0] to [5].
    /// </summary>
    public void CreateAlbumPanels()
    {
        GameObject l_albumPanel = null;
        float l_width = 0;
        float l_height = 0;

        m_panelList.Clear();

        // Flip speed comes from settings; 600 is passed to GetAlbumFlipSpeed.
        m_flipSpeed = ApplicationSettings.GetAlbumFlipSpeed(600);

        for (int i = AlbumListContentPanel.transform.childCount - 1; i >= 0; i--)
        {
            GameObject l_panel = AlbumListContentPanel.transform.GetChild(i).gameObject;
            GameObject.Destroy(l_panel);
        }

        // Panel positions are derived from the content panel's current rect size.
        l_width = AlbumListContentPanel.GetComponent<RectTransform>().rect.width;
        l_height = AlbumListContentPanel.GetComponent<RectTransform>().rect.height;

        for (int i = 0; i < PANEL_COUNT; i++)
        {
            l_albumPanel = Instantiate(AlbumItemPrefab);
            m_panelList.Add(l_albumPanel);

            l_albumPanel.transform.SetParent(AlbumListContentPanel);

            // Example with a 1000 by 800 content rect: panel 0 goes to (-235, 187), panel 1 to
            // (-235, -197), panel 2 to (240, 187) and panel 3 to (240, -197).
            switch (i)
            {
                case 0:
                    l_albumPanel.transform.localPosition = new Vector3(l_width * (m_panelSpacing * -1f) + 5f, (l_height * m_panelSpacing) - 5f, 0);
                    break;
                case 1:
                    l_albumPanel.transform.localPosition = new Vector3(l_width * (m_panelSpacing * -1f) + 5f, (l_height * (m_panelSpacing * -1f)) - 5f, 0);
                    break;
                case 2:
                    l_albumPanel.transform.localPosition = new Vector3(l_width * m_panelSpacing, (l_height * m_panelSpacing) - 5f, 0);
                    break;
                case 3:
                    l_albumPanel.transform.localPosition = new Vector3(l_width * m_panelSpacing, (l_height * (m_panelSpacing * -1f)) - 5f, 0);
                    break;
                // Spares sit exactly on panels 0 and 1, and SetAsFirstSibling draws them behind,
                // so they stay hidden until a flip uncovers them.
                case 4:
                    l_albumPanel.transform.localPosition = m_panelList[0].transform.localPosition;
                    l_albumPanel.transform.SetAsFirstSibling();
                    break;
                case 5:
                    l_albumPanel.transform.localPosition = m_panelList[1].transform.localPosition;
                    l_albumPanel.transform.SetAsFirstSibling();
                    break;
            }
        }

        PopulatePanels();

    }

    /// <summary>
    /// Blanks all six panels, then fills panels 0 to 3 with the first four filtered albums: albums
    /// 1 and 2 go in the left column, 3 and 4 in the right. With fewer than four albums the rest
    /// stay blank. CurrentAlbumNumber is not reset here, and this view matches it only when it is
    /// 4.
    /// </summary>
    public void PopulatePanels()
    {
        AlbumPanelScript l_panelScript = null;
        int l_count = 0;

        for (int i = 0; i < PANEL_COUNT; i++)
        {
            l_panelScript = m_panelList[i].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(null);
        }

        foreach (Mp3Album item in ApplicationSettings.FilteredAlbumList)
        {
            l_count++;
            if (l_count > 4)
                break;

            l_panelScript = m_panelList[l_count - 1].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(item);
        }
    }

    /// <summary>
    /// Starts a flip back by one column. The left column (panels 0 and 1) slides over the right
    /// one, while spares 4 and 5 take its old place with the previous two albums. The call is
    /// ignored during a flip or when already at the first view (4 or less); a count above the list
    /// length is first clamped to it.
    /// </summary>
    public void FlipRight()
    {
        AlbumPanelScript l_panelScript;

        if (m_flipPanels == FLIP_LEFT || m_flipPanels == FLIP_RIGHT)
            return;

        if (CurrentAlbumNumber > ApplicationSettings.FilteredAlbumList.Count)
        {
            CurrentAlbumNumber = ApplicationSettings.FilteredAlbumList.Count;
        }

        if (CurrentAlbumNumber <= 4)
        {
            CurrentAlbumNumber = 4;
            return;
        }

        // Each call moves a panel to the front of the draw order, giving the order 3, 2, 5, 4, 1,
        // 0, so the moving panels 0 and 1 are drawn on top.
        m_panelList[0].transform.SetAsFirstSibling();
        m_panelList[1].transform.SetAsFirstSibling();
        m_panelList[4].transform.SetAsFirstSibling();
        m_panelList[5].transform.SetAsFirstSibling();
        m_panelList[2].transform.SetAsFirstSibling();
        m_panelList[3].transform.SetAsFirstSibling();

        // Put new panels to where old panels are.
        m_panelList[4].transform.position = m_panelList[0].transform.position;
        m_panelList[5].transform.position = m_panelList[1].transform.position;
        // The left column slides to the right column's x; Update stops it there.
        m_target = m_panelList[2].transform.position.x;

        // Animate the panels
        m_panelList[0].transform.localScale = m_panelMoveScale;
        m_panelList[1].transform.localScale = m_panelMoveScale;

        // Populate the new panels.
        if (CurrentAlbumNumber % 2 == 0)
        {
            // Even count: the right column ends at slot Current, so the incoming left column holds
            // indexes Current-6 and Current-5. For example, 8 loads indexes 2 and 3 (albums 3 and
            // 4).
            if (CurrentAlbumNumber >= 6 && CurrentAlbumNumber <= ApplicationSettings.FilteredAlbumList.Count)
            {
                l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber - 6]);
            }
            else
            {
                l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(null);
            }

            if (CurrentAlbumNumber >= 5 && CurrentAlbumNumber <= ApplicationSettings.FilteredAlbumList.Count)
            {
                l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber - 5]);
            }
            else
            {
                l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(null);
            }
        }
        else
        {
            // An odd, clamped count such as 9 from a 9-album list shows albums 7 and 8 on the left
            // and album 9 alone on the right. The incoming column is therefore indexes Current-5
            // and Current-4 (albums 5 and 6), and Update later subtracts 1 instead of 2.
            if (CurrentAlbumNumber >= 6 && CurrentAlbumNumber <= ApplicationSettings.FilteredAlbumList.Count)
            {
                l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber - 5]);
            }
            else
            {
                l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(null);
            }

            if (CurrentAlbumNumber >= 5 && CurrentAlbumNumber <= ApplicationSettings.FilteredAlbumList.Count)
            {
                l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber - 4]);
            }
            else
            {
                l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
                l_panelScript.PopulateAlbumPanel(null);
            }

        }

        // Animate the flipping.
        m_flipPanels = FLIP_RIGHT;

    }

    /// <summary>
    /// Starts a flip forward by one column. The right column (panels 2 and 3) slides over the left
    /// one, while spares 4 and 5, placed where it was, show the next two albums. The call is
    /// ignored during a flip or when CurrentAlbumNumber already reaches the list count.
    /// </summary>
    public void FlipLeft()
    {
        AlbumPanelScript l_panelScript = null;

        if (m_flipPanels == FLIP_LEFT || m_flipPanels == FLIP_RIGHT)
            return;

        if (CurrentAlbumNumber >= ApplicationSettings.FilteredAlbumList.Count)
        {
            return;
        }

        // Resulting draw order is 5, 4, 1, 0, 3, 2, so the moving panels 2 and 3 are drawn on top.
        m_panelList[2].transform.SetAsFirstSibling();
        m_panelList[3].transform.SetAsFirstSibling();
        m_panelList[0].transform.SetAsFirstSibling();
        m_panelList[1].transform.SetAsFirstSibling();
        m_panelList[4].transform.SetAsFirstSibling();
        m_panelList[5].transform.SetAsFirstSibling();

        // Put new panels to where old panels are.
        m_panelList[4].transform.position = m_panelList[2].transform.position;
        m_panelList[5].transform.position = m_panelList[3].transform.position;

        // Animate the panels
        m_panelList[2].transform.localScale = m_panelMoveScale;
        m_panelList[3].transform.localScale = m_panelMoveScale;

        // The right column slides to the left column's x.
        m_target = m_panelList[0].transform.position.x;

        // Populate the new panels.
        if (CurrentAlbumNumber < ApplicationSettings.FilteredAlbumList.Count)
        {
            // Slot Current+1 is index Current. For example, at 4, panels 4 and 5 get indexes 4 and
            // 5 (albums 5 and 6); a missing second album leaves panel 5 blank.
            l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber]);
        }
        else
        {
            l_panelScript = m_panelList[4].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(null);
        }

        if (CurrentAlbumNumber < ApplicationSettings.FilteredAlbumList.Count - 1)
        {
            l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(ApplicationSettings.FilteredAlbumList[CurrentAlbumNumber + 1]);
        }
        else
        {
            l_panelScript = m_panelList[5].GetComponent<AlbumPanelScript>();
            l_panelScript.PopulateAlbumPanel(null);
        }

        // Animate the flipping.
        m_flipPanels = FLIP_LEFT;

    }

    /// <summary>
    /// Turns an album number into a pending target that Update reaches by flipping, rather than
    /// flipping at once. The album's index in the filtered list is rounded up to the even slot
    /// count of the view that shows it in the right column. A number beyond the list falls back to
    /// the last album and updates the main scene's input label and selection. A jump of more than
    /// six slots moves CurrentAlbumNumber directly to within six, so at most three flips are
    /// animated.
    /// </summary>
    public void GotoAlbum(int p_albumNumber)
    {
        bool l_found = false;

        for (int i = 0; i < ApplicationSettings.FilteredAlbumList.Count; i++)
        {
            if (p_albumNumber == ApplicationSettings.FilteredAlbumList[i].AlbumNumber)
            {
                m_targetAlbumNumber = i;
                l_found = true;
                break;
            }
        }

        if (!l_found)
        {
            // The last album is used only when the requested number exceeds the list count and the
            // list is not empty.
            if (p_albumNumber > ApplicationSettings.FilteredAlbumList.Count && ApplicationSettings.FilteredAlbumList.Count > 0)
            {
                m_targetAlbumNumber = ApplicationSettings.FilteredAlbumList.Count - 1;
                MainSceneScript.AlbumNumber = ApplicationSettings.FilteredAlbumList[m_targetAlbumNumber].AlbumNumber.ToString();
                MainSceneScript.Instance().AlbumInputLabel.text = MainSceneScript.AlbumNumber;
                ApplicationSettings.AlbumNumberSelected = int.Parse(MainSceneScript.AlbumNumber);
            }
        }

        if (m_targetAlbumNumber > ApplicationSettings.FilteredAlbumList.Count)
        {
            m_targetAlbumNumber = ApplicationSettings.FilteredAlbumList.Count;
        }

        // Index 4 gives 5, which is odd, so 6; index 5 gives 6, which is even, so also 6. Both
        // land in the view showing slots 3 to 6.
        if ((m_targetAlbumNumber + 1) % 2 == 0)
        {
            m_targetAlbumNumber++;
        }
        else
        {
            m_targetAlbumNumber = m_targetAlbumNumber + 2;
        }

        // Example: current 4 and target 20 sets current to 14, leaving flips to 16, 18 and 20. The
        // backward case mirrors this.
        if (m_targetAlbumNumber - CurrentAlbumNumber > PANEL_COUNT)
        {
            CurrentAlbumNumber = m_targetAlbumNumber - PANEL_COUNT;
            if (CurrentAlbumNumber < 0)
            {
                CurrentAlbumNumber = 0;
            }
        }
        else if (m_targetAlbumNumber - CurrentAlbumNumber < -PANEL_COUNT)
        {
            CurrentAlbumNumber = m_targetAlbumNumber + PANEL_COUNT;
        }

        // Indexes 0 and 1 round to 2, which is raised to the first view.
        if (m_targetAlbumNumber < 4)
            m_targetAlbumNumber = 4;

    }

    /// <summary>
    /// Un-dims the panel whose number label matches p_albumNumber and dims the rest; -1 un-dims
    /// every panel and selects none. Labels are compared with commas removed, because
    /// PopulateAlbumPanel formats numbers with grouping such as 1,234. Every panel's song list is
    /// scrolled back to the top (normalized position 1).
    /// </summary>
    public void HighlightAlbum(int p_albumNumber)
    {
        AlbumPanelScript l_panelScript = null;

        m_selectedPanel = null;

        foreach (GameObject item in m_panelList)
        {
            l_panelScript = item.GetComponent<AlbumPanelScript>();

            if (l_panelScript != null)
            {
                if (l_panelScript.AlbumNumberLabel.text.Replace(",", string.Empty) == p_albumNumber.ToString() || p_albumNumber == -1)
                {
                    l_panelScript.DimPanel.GetComponent<UnityEngine.UI.Image>().GetComponent<CanvasRenderer>().SetAlpha(0f);
                    l_panelScript.ScrollView.verticalNormalizedPosition = 1f;

                    // Moving the overlay behind the panel's other children stops it covering the
                    // chosen panel; dimmed panels get it on top instead.
                    l_panelScript.DimPanel.GetComponent<Transform>().SetAsFirstSibling();

                    if (p_albumNumber > -1)
                    {
                        m_selectedPanel = l_panelScript;

                        if (m_selectedPanel.SongListContentPanel.childCount > 0)
                        {
                            // One step per song-list child. For example, 10 items (All Tracks plus
                            // 9 songs) gives a step of 0.1.
                            m_scrollSpeed = 1 / (float)m_selectedPanel.SongListContentPanel.childCount;
                        }
                    }

                }
                else
                {
                    l_panelScript.DimPanel.GetComponent<UnityEngine.UI.Image>().GetComponent<CanvasRenderer>().SetAlpha(2.5f);
                    l_panelScript.ScrollView.verticalNormalizedPosition = 1f;

                    l_panelScript.DimPanel.GetComponent<Transform>().SetAsLastSibling();
                }
            }
        }
    }

    /// <summary>
    /// Each frame does one of two things: it advances a running flip, or, when idle, scrolls the
    /// selected song list while a page key is held. Afterwards, if GotoAlbum left a target, it
    /// starts the next flip toward it, or, once the target is reached, highlights the selected
    /// album and clears the target.
    /// </summary>
    public void Update()
    {
        GameObject l_albumPanel = null;
        GameObject l_albumPanel2 = null;

        float distanceMoved = 0f;

        // Navigation toward a target moves ten times faster than a manual flip; at a speed of 600
        // that is 6000 units per second.
        if (m_targetAlbumNumber > 0)
        {
            distanceMoved = m_flipSpeed * 10f * Time.deltaTime;
        }
        else
        {
            distanceMoved = m_flipSpeed * Time.deltaTime;
        }

        if (m_flipPanels == FLIP_LEFT)
        {
            // The flip ends when panel 2 reaches m_target. Only x changes, so each panel keeps its
            // row.
            if (m_panelList[2].transform.position == new Vector3(m_target, m_panelList[2].transform.position.y))
            {
                m_flipPanels = 0;
                CurrentAlbumNumber += 2;

                // Set to normal scale
                l_albumPanel = m_panelList[0];
                l_albumPanel2 = m_panelList[1];
                m_panelList[2].transform.localScale = m_panelNormalScale;
                m_panelList[3].transform.localScale = m_panelNormalScale;

                // Moving the first two panels to the end restores the layout order: old 2 and 3
                // become the left column, the spares that arrived become the right column, and the
                // covered old left column becomes the spares.
                m_panelList.RemoveAt(0);
                m_panelList.RemoveAt(0);

                m_panelList.Add(l_albumPanel);
                m_panelList.Add(l_albumPanel2);
                // Returning here means no new flip or highlight starts in the frame a flip
                // completes.
                return;
            }
            else
            {
                m_panelList[2].transform.position = Vector3.MoveTowards(m_panelList[2].transform.position, new Vector3(m_target, m_panelList[2].transform.position.y), distanceMoved);
                m_panelList[3].transform.position = Vector3.MoveTowards(m_panelList[3].transform.position, new Vector3(m_target, m_panelList[3].transform.position.y), distanceMoved);
            }

        }
        else if (m_flipPanels == FLIP_RIGHT)
        {
            if (m_panelList[0].transform.position == new Vector3(m_target, m_panelList[0].transform.position.y))
            {
                m_flipPanels = 0;

                // An odd, clamped count drops by 1 so the view lands back on an even slot count.
                if (CurrentAlbumNumber % 2 == 0)
                {
                    CurrentAlbumNumber = CurrentAlbumNumber - 2;
                }
                else
                {
                    CurrentAlbumNumber = CurrentAlbumNumber - 1;
                }

                // The last two panels move to the front. The spares now showing the left column
                // become 0 and 1, the moved old left column becomes 2 and 3, and the old right
                // column it covered becomes the spares.
                l_albumPanel = m_panelList[m_panelList.Count - 1];
                l_albumPanel2 = m_panelList[m_panelList.Count - 2];

                // Set to normal scale
                m_panelList[0].transform.localScale = m_panelNormalScale;
                m_panelList[1].transform.localScale = m_panelNormalScale;

                m_panelList.RemoveAt(m_panelList.Count - 1);
                m_panelList.RemoveAt(m_panelList.Count - 1);

                m_panelList.Insert(0, l_albumPanel);
                m_panelList.Insert(0, l_albumPanel2);
                return;
            }
            else
            {
                m_panelList[0].transform.position = Vector3.MoveTowards(m_panelList[0].transform.position, new Vector3(m_target, m_panelList[0].transform.position.y), distanceMoved);
                m_panelList[1].transform.position = Vector3.MoveTowards(m_panelList[1].transform.position, new Vector3(m_target, m_panelList[1].transform.position.y), distanceMoved);
            }

        }
        else
        {
            // Animate the selected album scrolling.
            if (Input.GetKey((KeyCode)ApplicationSettings.NextPageKey))
            {
                // The shared timer gives one step per SCROLL_SONGS_SPEED seconds of holding.
                // Increasing the normalized position scrolls toward the top, and it is clamped at
                // 1.
                if (m_selectedPanel != null)
                {
                    m_lastTime = m_lastTime + Time.deltaTime;
                    if (m_lastTime >= SCROLL_SONGS_SPEED)
                    {
                        m_selectedPanel.ScrollView.verticalNormalizedPosition = m_selectedPanel.ScrollView.verticalNormalizedPosition + m_scrollSpeed;

                        if (m_selectedPanel.ScrollView.verticalNormalizedPosition > 1f)
                        {
                            m_selectedPanel.ScrollView.verticalNormalizedPosition = 1f;
                        }
                        m_lastTime = 0f;
                    }
                }
            }

            if (Input.GetKey((KeyCode)ApplicationSettings.PreviousPageKey))
            {
                if (m_selectedPanel != null)
                {
                    m_lastTime = m_lastTime + Time.deltaTime;
                    if (m_lastTime >= SCROLL_SONGS_SPEED)
                    {
                        // Decreasing moves toward the bottom, clamped at 0.
                        m_selectedPanel.ScrollView.verticalNormalizedPosition = m_selectedPanel.ScrollView.verticalNormalizedPosition - m_scrollSpeed;
                        if (m_selectedPanel.ScrollView.verticalNormalizedPosition < 0f)
                        {
                            m_selectedPanel.ScrollView.verticalNormalizedPosition = 0f;
                        }
                        m_lastTime = 0f;
                    }
                }
            }
        }

        if (m_flipPanels == 0 && m_targetAlbumNumber > 0)
        {
            // A target below the current view flips right and one above flips left. Each flip
            // moves 2 slots, and the next flip starts on a later frame once m_flipPanels is back
            // to 0.
            if (m_targetAlbumNumber < CurrentAlbumNumber)
            {
                FlipRight();
            }
            else if (m_targetAlbumNumber > CurrentAlbumNumber)
            {
                FlipLeft();
            }
            else
            {
                HighlightAlbum(ApplicationSettings.AlbumNumberSelected);
                m_targetAlbumNumber = 0;
            }
        }
    }

}

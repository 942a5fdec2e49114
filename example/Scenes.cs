// Builds the jukebox's two scenes in code, as the Unity scenes would hold them: the objects, the
// scripts' field links and the buttons' click bindings. Nothing is drawn.
using uAudio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder fills in the fields that a scene file would link, so the scripts find their labels,
/// panels and prefabs already set when Awake runs.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The root of the scene now loaded; the console prints and clicks through it.
    /// </summary>
    public static GameObject Canvas;

    /// <summary>
    /// The numbers are scene build indices. Program loads index 0 first, and a LoadScene call with
    /// one of these numbers runs the builder at the end of that frame.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(0, BuildStartup);
        EngineHost.RegisterScene(1, BuildMain);
    }

    private static void BuildStartup()
    {
        // Canvas is replaced on every build. RunFrame has already destroyed the old scene's
        // objects before it calls the builder.
        Canvas = MakeCanvas();
        StartupScript startup = Make("Startup", Canvas).AddComponent<StartupScript>();
        startup.MainLabel = Label("MainLabel", startup.gameObject);
        startup.ProgressLabel = Label("ProgressLabel", startup.gameObject);
    }

    private static void BuildMain()
    {
        Canvas = MakeCanvas();
        // The shared button prefab is built with an empty label and no click listener. Prefab
        // takes it out of the scene, and then MainMenu, SongButton, TouchSearch and KeyAssignment
        // all use this one template.
        GameObject menuButtonPrefab = Prefab(MenuButton("MenuButton", null, string.Empty, null).gameObject);

        MainSceneScript main = Make("MainScene", Canvas).AddComponent<MainSceneScript>();
        main.AlbumInputPanel = Make("AlbumInputPanel", main.gameObject, 120, 60);
        main.AlbumInputTypeLabel = Label("AlbumInputTypeLabel", main.AlbumInputPanel);
        main.AlbumInputLabel = Label("AlbumInputLabel", main.AlbumInputPanel);
        main.SongInputPanel = Make("SongInputPanel", main.gameObject, 120, 60);
        main.SongInputTypeLabel = Label("SongInputTypeLabel", main.SongInputPanel);
        main.SongInputLabel = Label("SongInputLabel", main.SongInputPanel);
        main.SongStatsLabel = Label("SongStatsLabel", main.gameObject);
        main.DebugLabel = Label("DebugLabel", main.gameObject);
        main.VersionLabel = Label("VersionLabel", main.gameObject);
        // These buttons call HandleInput with an empty first argument and a command word, the same
        // path the scene's own input buttons take.
        main.TouchInputPanelButton = MenuButton("TouchInputPanelButton", main.gameObject, "Touch Panel", () => main.HandleInput("", "showtouchpanel")).gameObject;
        main.FlipLeftButton = MenuButton("FlipLeftButton", main.gameObject, "Flip Left", () => main.HandleInput("", "flipleft")).gameObject;
        main.FlipRightButton = MenuButton("FlipRightButton", main.gameObject, "Flip Right", () => main.HandleInput("", "flipright")).gameObject;

        AlbumListPanelScript albumList = Make("AlbumList", Canvas).AddComponent<AlbumListPanelScript>();
        albumList.AlbumListContentPanel = Make("AlbumListContentPanel", albumList.gameObject, 800, 600).transform;
        albumList.FilterListLabel = Label("FilterListLabel", albumList.gameObject);
        // Each dialog script gets its own GameObject as DialogObject.
        albumList.DialogObject = albumList.gameObject;
        albumList.AlbumItemPrefab = Prefab(AlbumPanel());

        QueuePanelScript queue = Make("QueuePanel", Canvas).AddComponent<QueuePanelScript>();
        queue.SongQueueLabel = Label("SongQueueLabel", queue.gameObject);
        queue.ContentPanel = Make("ContentPanel", queue.gameObject).transform;
        queue.DialogObject = queue.gameObject;
        // The queue item has no parent, so it sits outside the canvas and is never printed. After
        // Prefab, an Instantiate copy has its label fields pointed at the copy's own labels.
        QueueItemScript queueItem = Make("QueueItem", null).AddComponent<QueueItemScript>();
        queueItem.AlbumNumberLabel = Label("AlbumNumberLabel", queueItem.gameObject);
        queueItem.SongNumberLabel = Label("SongNumberLabel", queueItem.gameObject);
        queueItem.SongTitleLabel = Label("SongTitleLabel", queueItem.gameObject);
        queueItem.AlbumTitleLabel = Label("AlbumTitleLabel", queueItem.gameObject);
        queue.QueueItemPrefab = Prefab(queueItem.gameObject);

        CurrentAlbumScript current = Make("CurrentAlbum", Canvas).AddComponent<CurrentAlbumScript>();
        current.AlbumCover = Make("AlbumCover", current.gameObject).AddComponent<Image>();
        current.SongTitleLabel = Label("SongTitleLabel", current.gameObject);
        current.AlbumTitleLabel = Label("AlbumTitleLabel", current.gameObject);
        current.ArtistLabel = Label("ArtistLabel", current.gameObject);
        current.AdditionalInformationLabel = Label("AdditionalInformationLabel", current.gameObject);
        current.PlayingInformationLabel = Label("PlayingInformationLabel", current.gameObject);
        current.SongStatsLabel = Label("SongStatsLabel", current.gameObject);
        current.JukeStatsLabel = Label("JukeStatsLabel", current.gameObject);
        // MenuButton gives the button object no Text of its own, so GetComponentInChildren returns
        // the button's "Text" child. That label becomes InfoLineLabel, and clicking it sends
        // "menu".
        current.InfoLineLabel = MenuButton("InfoLineButton", current.gameObject, string.Empty, () => main.HandleInput("", "menu")).GetComponentInChildren<Text>();

        VolumeScript volume = Make("Volume", Canvas).AddComponent<VolumeScript>();
        // The slider sits on the same object as VolumeScript. The listener drops the new value and
        // only calls VolumeSliderChanged.
        volume.VolumeSlider = volume.gameObject.AddComponent<Slider>();
        volume.VolumeSlider.maxValue = 100;
        volume.VolumeSlider.onValueChanged.AddListener(value => volume.VolumeSliderChanged());
        // The player is only added to the scene; nothing in this builder links to it.
        Make("Player", Canvas).AddComponent<uAudioPlayer>();

        MainMenuScript menu = Make("MainMenu", Canvas).AddComponent<MainMenuScript>();
        menu.TitleBarText = Label("TitleBarText", menu.gameObject);
        menu.MenuContent = Make("MenuContent", menu.gameObject).transform;
        menu.ButtonPrefab = menuButtonPrefab;
        menu.SongButtonPrefab = menuButtonPrefab;
        menu.DialogObject = menu.gameObject;
        // MainMenu and Top10 keep CloseButton as a GameObject, while TouchSearch keeps it as a
        // Button.
        menu.CloseButton = MenuButton("CloseButton", menu.gameObject, "Close", () => menu.CloseDialog(false)).gameObject;

        Top10Script top10 = Make("Top10", Canvas).AddComponent<Top10Script>();
        top10.TitleBarText = Label("TitleBarText", top10.gameObject);
        top10.MenuContent = Make("MenuContent", top10.gameObject).transform;
        top10.DialogObject = top10.gameObject;
        top10.CloseButton = MenuButton("CloseButton", top10.gameObject, "Close", () => top10.CloseDialog(false)).gameObject;
        // The top-song item starts as a MenuButton, so it already has a Button and a "Text" child.
        // NumberLabel is taken before the other labels are added, so it is that "Text" child, the
        // first Text in the search order.
        TopSongItemScript topSong = MenuButton("TopSong", null, string.Empty, null).gameObject.AddComponent<TopSongItemScript>();
        topSong.NumberLabel = topSong.GetComponentInChildren<Text>();
        topSong.SongTitleLabel = Label("SongTitleLabel", topSong.gameObject);
        topSong.AlbumTitleLabel = Label("AlbumTitleLabel", topSong.gameObject);
        topSong.AlbumNumberLabel = Label("AlbumNumberLabel", topSong.gameObject);
        topSong.SongNumberLabel = Label("SongNumberLabel", topSong.gameObject);
        topSong.StatsLabel = Label("StatsLabel", topSong.gameObject);
        top10.ButtonPrefab = Prefab(topSong.gameObject);

        SearchEntryPanelScript search = Make("SearchEntry", Canvas, 600, 200).AddComponent<SearchEntryPanelScript>();
        search.SearchTitleLabel = Label("SearchTitleLabel", search.gameObject);
        search.CurrentTextLabel = Label("CurrentTextLabel", search.gameObject);
        search.Left2TextLabel = Label("Left2TextLabel", search.gameObject);
        search.Left1TextLabel = Label("Left1TextLabel", search.gameObject);
        search.CenterTextLabel = Label("CenterTextLabel", search.gameObject);
        search.Right1TextLabel = Label("Right1TextLabel", search.gameObject);
        search.Right2TextLabel = Label("Right2TextLabel", search.gameObject);
        search.InstructionsTextLabel = Label("InstructionsTextLabel", search.gameObject);
        search.DialogObject = search.gameObject;

        TouchSearchPanelScript touchSearch = Make("TouchSearch", Canvas, 800, 300).AddComponent<TouchSearchPanelScript>();
        touchSearch.SearchTitleLabel = Label("SearchTitleLabel", touchSearch.gameObject);
        touchSearch.CurrentTextLabel = Label("CurrentTextLabel", touchSearch.gameObject);
        touchSearch.DialogObject = touchSearch.gameObject;
        touchSearch.CloseButton = MenuButton("CloseButton", touchSearch.gameObject, "Close", () => touchSearch.CloseDialog(false));
        touchSearch.InputButtonPanel = Make("InputButtonPanel", touchSearch.gameObject).transform;
        touchSearch.InputButtonPrefab = menuButtonPrefab;
        // Delete is not linked to any field; it only sends ";cancel" to the touch search panel.
        MenuButton("DeleteButton", touchSearch.gameObject, "Delete", () => touchSearch.ButtonClick(";cancel"));

        KeyAssignmentScript keys = Make("KeyAssignment", Canvas).AddComponent<KeyAssignmentScript>();
        keys.TitleBarText = Label("TitleBarText", keys.gameObject);
        keys.MenuContent = Make("MenuContent", keys.gameObject).transform;
        keys.DialogObject = keys.gameObject;
        keys.ButtonPrefab = menuButtonPrefab;
        MenuButton("CloseButton", keys.gameObject, "Close", () => keys.CloseDialog());

        KeyPressAssignScript keyPress = Make("KeyPressAssign", Canvas).AddComponent<KeyPressAssignScript>();
        keyPress.KeyPressTitle = Label("KeyPressTitle", keyPress.gameObject);
        keyPress.DebugText = Label("DebugText", keyPress.gameObject);
        keyPress.DialogObject = keyPress.gameObject;

        TouchScreenPanel touchPanel = Make("TouchScreenPanel", Canvas, 1024, 200).AddComponent<TouchScreenPanel>();
        touchPanel.DialogObject = touchPanel.gameObject;
        // Each string is the button's object name, and with the semicolons trimmed it is also the
        // label: "0;" shows "0" and ";accept" shows "accept". So "click accept" matches by label
        // text.
        foreach (string input in new[] { "0;", "1;", "2;", "3;", "4;", "5;", "6;", "7;", "8;", "9;", ";accept", ";cancel", ";menu", ";search", ";skipsong", ";pause", ";volumeup", ";volumedown", ";hidetouchpanel" })
        {
            // The foreach variable is a new variable on each pass, so every lambda sends its own
            // input string.
            MenuButton(input, touchPanel.gameObject, input.Trim(';'), () => touchPanel.ButtonClick(input));
        }
    }

    private static GameObject AlbumPanel()
    {
        // The album panel is a prefab that holds another prefab. The song item is built with no
        // parent, so it lies outside the panel's tree, and an Instantiate copy of the panel keeps
        // SongListItemPrefab pointed at this same template.
        AlbumPanelScript panel = Make("AlbumPanel", null, 380, 280).AddComponent<AlbumPanelScript>();
        panel.AlbumNumberLabel = Label("AlbumNumberLabel", panel.gameObject);
        panel.AlbumTitleLabel = Label("AlbumTitleLabel", panel.gameObject);
        panel.AlbumCover = Make("AlbumCover", panel.gameObject).AddComponent<Image>();
        panel.ScrollView = Make("ScrollView", panel.gameObject).AddComponent<ScrollRect>();
        panel.SongListContentPanel = Make("SongListContentPanel", panel.ScrollView.gameObject).transform;
        // The dim panel gets an Image and a CanvasRenderer. Its Transform is what ends up in
        // DimPanel.
        GameObject dim = Make("DimPanel", panel.gameObject);
        dim.AddComponent<Image>();
        dim.AddComponent<CanvasRenderer>();
        panel.DimPanel = dim.transform;
        SongItemScript song = Make("SongItem", null).AddComponent<SongItemScript>();
        // The song item's Button is stored in the script's button field, not only attached to the
        // object.
        song.button = song.gameObject.AddComponent<Button>();
        song.SongNumberLabel = Label("SongNumberLabel", song.gameObject);
        song.SongNameLabel = Label("SongNameLabel", song.gameObject);
        panel.SongListItemPrefab = Prefab(song.gameObject);
        return panel.gameObject;
    }

    /// <summary>
    /// As an overlay canvas whose Canvas Scaler fits the 1024x768 layout to the screen's width: it
    /// sits at the middle of the screen and is scaled with it.
    /// </summary>
    private static GameObject MakeCanvas()
    {
        GameObject canvas = Make("Canvas", null, 1024, 768);
        // On the default 1024x768 screen the canvas sits at (512, 384) with scale 1. A 1280-wide
        // screen gives a scale of 1.25 on both axes, so a canvas child's position is stretched
        // with it.
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        canvas.transform.localScale = new Vector3(Screen.width / 1024f, Screen.width / 1024f, 1f);
        return canvas;
    }

    /// <summary>
    /// The GameObject constructor registers the object in the scene and gives it a RectTransform,
    /// so the cast never fails. The size is zero unless it is given. Parenting with false keeps the
    /// local values as they were set.
    /// </summary>
    private static GameObject Make(string p_name, GameObject p_parent, float p_width = 0, float p_height = 0)
    {
        GameObject go = new GameObject(p_name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(p_width, p_height);
        if (p_parent != null)
        {
            go.transform.SetParent(p_parent.transform, false);
        }
        return go;
    }

    private static Text Label(string p_name, GameObject p_parent)
    {
        return Make(p_name, p_parent).AddComponent<Text>();
    }

    /// <summary>
    /// The label always sits on a child named "Text", which is what FindButton's text match
    /// searches. A null click leaves the button with no listener, as the prefab templates need.
    /// </summary>
    private static Button MenuButton(string p_name, GameObject p_parent, string p_label, UnityAction p_click)
    {
        Button button = Make(p_name, p_parent).AddComponent<Button>();
        Label("Text", button.gameObject).text = p_label;
        if (p_click != null)
        {
            button.onClick.AddListener(p_click);
        }
        return button;
    }

    /// <summary>
    /// The same object comes back, now out of the scene list together with its children, so it can
    /// be assigned as a field in one expression.
    /// </summary>
    private static GameObject Prefab(GameObject p_object)
    {
        EngineHost.MakePrefab(p_object);
        return p_object;
    }
}

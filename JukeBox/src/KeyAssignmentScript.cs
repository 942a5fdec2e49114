/*
 * Shows a dialog that lists each rebindable action as a button labelled with its current key, read
 * from the integer key settings in ApplicationSettings. ShowDialog activates the panel, brings it
 * to the front and rebuilds the list. A click finds the button by name under MenuContent and opens
 * the KeyPressAssignScript prompt, passing that name as the setting to change. Once a key is
 * captured, the prompt calls CreateButtonList again so the labels show the new binding. Instance
 * finds the single scene instance on first use and caches it in a static field.
 */
using UnityEngine;
using UnityEngine.UI;


public class KeyAssignmentScript : MonoBehaviour
{
    public Text TitleBarText;
    public Transform MenuContent;
    public GameObject DialogObject;
    public GameObject ButtonPrefab;

    /// <summary>
    /// Cached scene instance; Unity's overloaded truth test treats a destroyed object as false, so
    /// a destroyed instance triggers a fresh search.
    /// </summary>
    private static KeyAssignmentScript m_dialog = null;
    /// <summary>
    /// Logs and returns null when no active KeyAssignmentScript is found, and callers such as
    /// KeyPressAssignScript use the result without checking it.
    /// </summary>
    public static KeyAssignmentScript Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(KeyAssignmentScript)) as KeyAssignmentScript;
            if (!m_dialog)
            {
                ApplicationSettings.WriteLog("There needs to be one active KeyAssignmentScript script on a GameObject in your scene.");
            }
        }

        return m_dialog;
    }

    public void ShowDialog()
    {
        DialogObject.SetActive(true);
        // Moving the panel to the last sibling draws it above the other UI under the same parent.
        DialogObject.transform.SetAsLastSibling();

        // Rebuilding on every show makes the labels reflect bindings changed since the dialog was
        // last open.
        CreateButtonList();
    }

    public void CloseDialog()
    {
        DialogObject.SetActive(false);
    }

    public bool IsMenuShowing()
    {
        return DialogObject.activeSelf;
    }



    //-------------------------------------------------------------
    // We clicked on one of the menu buttons.
    //-------------------------------------------------------------
    void ButtonClicked(string p_button)
    {
        
        // The match ignores case and compares against the GameObject name, which AddButton sets to
        // the setting name, for example "PauseKey", not to the visible label.
        for (int x = 0; x < MenuContent.transform.childCount; x++)
        {
            GameObject child = MenuContent.transform.GetChild(x).gameObject;
            if (child.name.ToLower() == p_button.ToLower())
            {
                // The visible label goes into the prompt, e.g. "Press the Key to use for Pause
                // (Space)", and the setting name goes along so the prompt knows which binding to
                // overwrite.
                KeyPressAssignScript.Instance().ShowDialog("Press the Key to use for " + child.GetComponentInChildren<Text>().text, child.name);
                break;
            }
        }
    }


    //-------------------------------------------------------------
    // Add a Button to the list of buttons on the current menu
    //-------------------------------------------------------------
    private void AddButton(string p_buttonText, string p_keyName)
    {
        GameObject newButton = null;
        Button buttonScript = null;

        newButton = Instantiate(ButtonPrefab);
        newButton.name = p_keyName;
        newButton.GetComponentInChildren<Text>().text = p_buttonText;
        buttonScript = newButton.GetComponent<Button>();
        // The lambda captures newButton and reads its name only when clicked, so each button
        // reports its own setting name.
        buttonScript.onClick.AddListener(() => ButtonClicked(newButton.name));
        newButton.transform.SetParent(MenuContent);
        // SetParent keeps the world transform by default, which can leave a scale other than one
        // under a scaled canvas, so the local scale is reset afterwards.
        newButton.transform.localScale = new Vector3(1, 1, 1);
    }



    //-------------------------------------------------------------
    // Create the buttons for the Key Configuration
    //-------------------------------------------------------------
    public void CreateButtonList()
    {
        // Destroy only takes effect at the end of the frame, so the old buttons still count as
        // children until then, while the new ones are appended after them.
        ClearMenuOptions();
        TitleBarText.text = "Key Configuration";
		// Each stored integer is cast to KeyCode for display, so a setting of 32 shows as "Space";
		// the second argument becomes the button's name and later the KeyBindings key.
		AddButton(string.Format("Flip Left ({0})", ((KeyCode)ApplicationSettings.NextPageKey).ToString()), "NextPageKey");
		AddButton(string.Format("Flip Right ({0})", ((KeyCode)ApplicationSettings.PreviousPageKey).ToString()), "PreviousPageKey");
		AddButton(string.Format("Pause ({0})", ((KeyCode)ApplicationSettings.PauseKey).ToString()), "PauseKey");
		AddButton(string.Format("Volume Up ({0})", ((KeyCode)ApplicationSettings.VolumeUpKey).ToString()), "VolumeUpKey");
		AddButton(string.Format("Volume Down ({0})", ((KeyCode)ApplicationSettings.VolumeDownKey).ToString()), "VolumeDownKey");
		AddButton(string.Format("Escape ({0})", ((KeyCode)ApplicationSettings.EscapeKey).ToString()), "EscapeKey");
		AddButton(string.Format("Menu ({0})", ((KeyCode)ApplicationSettings.MenuKey).ToString()), "MenuKey");
		AddButton(string.Format("Skip ({0})", ((KeyCode)ApplicationSettings.SkipKey).ToString()), "SkipKey");
		AddButton(string.Format("Accept ({0})", ((KeyCode)ApplicationSettings.AcceptKey).ToString()), "AcceptKey");
		AddButton(string.Format("Cancel ({0})", ((KeyCode)ApplicationSettings.CancelKey).ToString()), "CancelKey");
		AddButton(string.Format("0 ({0})", ((KeyCode)ApplicationSettings.ZeroKey).ToString()), "ZeroKey");
		AddButton(string.Format("1 ({0})", ((KeyCode)ApplicationSettings.OneKey).ToString()), "OneKey");
		AddButton(string.Format("2 ({0})", ((KeyCode)ApplicationSettings.TwoKey).ToString()), "TwoKey");
		AddButton(string.Format("3 ({0})", ((KeyCode)ApplicationSettings.ThreeKey).ToString()), "ThreeKey");
		AddButton(string.Format("4 ({0})", ((KeyCode)ApplicationSettings.FourKey).ToString()), "FourKey");
		AddButton(string.Format("5 ({0})", ((KeyCode)ApplicationSettings.FiveKey).ToString()), "FiveKey");
		AddButton(string.Format("6 ({0})", ((KeyCode)ApplicationSettings.SixKey).ToString()), "SixKey");
		AddButton(string.Format("7 ({0})", ((KeyCode)ApplicationSettings.SevenKey).ToString()), "SevenKey");
		AddButton(string.Format("8 ({0})", ((KeyCode)ApplicationSettings.EightKey).ToString()), "EightKey");
		AddButton(string.Format("9 ({0})", ((KeyCode)ApplicationSettings.NineKey).ToString()), "NineKey");
    }

    //-------------------------------------------------------------
    // Destroy the buttons on the menu so they can be replaced
    //-------------------------------------------------------------
    void ClearMenuOptions()
    {
        // Walks from the last child down to index zero, so no child is skipped while the list is
        // being emptied.
        for (int x = MenuContent.transform.childCount - 1; x >= 0; x--)
        {
            GameObject child = MenuContent.transform.GetChild(x).gameObject;
            Destroy(child);
        }
    }

    //-------------------------------------------------------------
    // Use this for initialization
    //-------------------------------------------------------------
    void Start()
    {

    }

    //-------------------------------------------------------------
    // Update is called once per frame
    //-------------------------------------------------------------
    void Update()
    {


    }
}

/*
 * Shows a prompt that waits for one key press and binds it to a named setting. ShowDialog records
 * the setting name and the title text, then brings the panel to the front. While the panel is
 * active, Update polls every KeyCode, stores the released key in ApplicationSettings.KeyBindings,
 * saves and reapplies the bindings, closes the prompt and asks KeyAssignmentScript to rebuild its
 * button list.
 */
using UnityEngine;
using UnityEngine.UI;


public class KeyPressAssignScript : MonoBehaviour
{
    public Text KeyPressTitle;
    public Text DebugText;
    public GameObject DialogObject;
    /// <summary>
    /// Set by ShowDialog and lowercased before use as the KeyBindings key, so "PauseKey" is stored
    /// as "pausekey".
    /// </summary>
    public string KeyNameToAssign = string.Empty;

    private static KeyPressAssignScript m_dialog = null;
    public static KeyPressAssignScript Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(KeyPressAssignScript)) as KeyPressAssignScript;
            if (!m_dialog)
            {
                ApplicationSettings.WriteLog("There needs to be one active KeyPressAssignScript script on a GameObject in your scene.");
            }
        }

        return m_dialog;
    }

    public void ShowDialog(string p_title, string p_keyName)
    {
        DialogObject.SetActive(true);
        KeyNameToAssign = p_keyName;
        KeyPressTitle.text = p_title;
        DialogObject.transform.SetAsLastSibling();

    }
    public void CloseDialog()
    {
        DialogObject.SetActive(false);
    }
    public bool IsShowing()
    {
        return DialogObject.activeSelf;
    }

    //-------------------------------------------------------------
    // Use this for initialization
    //-------------------------------------------------------------
    void Start()
    {

    }

    //-------------------------------------------------------------
    // The first key released while the prompt shows is stored
    // for KeyNameToAssign and takes effect at once.
    //-------------------------------------------------------------
    void Update()
    {
        if (!IsShowing())
        {
            return;
        }
        // Every KeyCode is checked each frame; if several keys are released in the same frame, the
        // one that comes first in enum value order wins.
        foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyUp(key))
            {
                // The binding is stored as integer text, so KeyCode.Space is saved as "32".
                ApplicationSettings.KeyBindings[KeyNameToAssign.ToLower()] = ((int)key).ToString();
                ApplicationSettings.SaveKeyBindings();
                // Reapplying the key codes before the list is rebuilt makes the new labels read
                // the updated values.
                ApplicationSettings.SetupKeyCodes();
                CloseDialog();
                KeyAssignmentScript.Instance().CreateButtonList();
                return;
            }
        }
    }
}

/*
 * Slides a touch panel up from below onto the screen and back down, and forwards its button
 * presses to the main scene as two-part commands. The first Show or Close records the panel's
 * resting height and works out a hidden height from its size. Update then moves the panel toward
 * one of these heights each frame, following SlideDirection, and hides the panel when the downward
 * slide ends. The positions are static, so they are shared by all instances and worked out once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TouchScreenPanel : MonoBehaviour
{
    public enum SlideDirections
    {
        None,
        Up,
        Down
    }

    public GameObject DialogObject;

    private static TouchScreenPanel m_dialog = null;

    SlideDirections SlideDirection;

    /// <summary>
    /// Zero means the positions have not been measured yet; SavePositions fills in both on first
    /// use.
    /// </summary>
    private static float hiddenPos = 0;
    private static float showingPos = 0;

    public static TouchScreenPanel Instance()
    {
        if (!m_dialog)
        {
            m_dialog = FindObjectOfType(typeof(TouchScreenPanel)) as TouchScreenPanel;
            if (!m_dialog) ApplicationSettings.WriteLog("There needs to be one active TouchScreenPanel script on a GameObject in your scene.");
        }

        return m_dialog;
    }

    private void SavePositions()
    {
        if (hiddenPos == 0)
        {
            showingPos = DialogObject.transform.localPosition.y;
            // For a panel 200 units tall, the hidden height is -600 + 100 - 10 = -510.
            hiddenPos = 0 - 600 + DialogObject.GetComponent<RectTransform>().rect.height / 2f - 10;
        }
    }

    public void ShowDialog()
    {
        SavePositions();
        // Starts from the hidden height, so the panel always slides in from below.
        DialogObject.transform.localPosition = new Vector3(DialogObject.transform.localPosition.x, hiddenPos);
        DialogObject.SetActive(true);
        SlideDirection = SlideDirections.Up;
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
        // True while the panel is active and not above its resting height, which includes the
        // whole slide in.
        return ((DialogObject.activeSelf) && (DialogObject.transform.localPosition.y <= showingPos));
    }

    public void ButtonClick(string p_input)
    {
        string[] inputs = null;

        // A value like "a;b" calls HandleInput("a", "b"); a value with any other number of parts
        // is ignored.
        inputs = p_input.Split(';');

        if(inputs.Length == 2)
        {
            MainSceneScript.Instance().HandleInput(inputs[0], inputs[1]);
        }
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        switch (SlideDirection)
        {
            case SlideDirections.None:
                break;
            case SlideDirections.Up:
                if (DialogObject.transform.localPosition.y < showingPos)
                {
                    // MoveTowards moves at most speed × frame time per frame and never overshoots,
                    // so the slide speed stays the same at any frame rate.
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
                    SlideDirection = SlideDirections.None;
                    // The quick close deactivates the panel once it reaches the hidden height.
                    CloseDialog(true);
                }
                break;
        }
    }
}

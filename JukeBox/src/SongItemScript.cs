/*
 * Holds references to a song row's number label, name label and button, with no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItemScript : MonoBehaviour
{
    public Text SongNumberLabel;
    public Text SongNameLabel;
    public Button button;
}

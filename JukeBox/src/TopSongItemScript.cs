/*
 * Holds the data for one top-song button and copies it into the labels in Start, skipping any
 * label left unassigned in the prefab. The fields must be set before Start runs, as AddButton does
 * right after instantiating.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSongItemScript : MonoBehaviour
{ 
    public Text SongTitleLabel;
    public Text AlbumTitleLabel;
    public Text SongNumberLabel;
    public Text AlbumNumberLabel;
    public Text NumberLabel;
    public Text StatsLabel;

    public int Number;
    public int AlbumNumber;
    public int SongNumber;

    public string Title = string.Empty;
    public string Album = string.Empty;
    public string StatsInfo = string.Empty;

    public void Start()
    {
        if (SongTitleLabel != null)
        {
            SongTitleLabel.text = Title;
        }

        if (AlbumTitleLabel != null)
        {
            AlbumTitleLabel.text = Album;
        }

        if (AlbumNumberLabel != null)
        {
            // The "#,#" format gives "1,234" for 1234 but an empty string for 0. NumberLabel below
            // uses plain ToString, so button 0 still shows "0".
            AlbumNumberLabel.text = AlbumNumber.ToString("#,#");
        }

        if (SongNumberLabel != null)
        {
            SongNumberLabel.text = SongNumber.ToString("#,#");
        }

        if (NumberLabel != null)
        {
            NumberLabel.text = Number.ToString();
        }

        if (StatsLabel != null)
        {
            StatsLabel.text = StatsInfo;
        }
    }
}

/*
 * Fills one queue row's labels in Start from its assigned Mp3File: title and album from the tag,
 * and both numbers in "#,#" format.
 */
using UnityEngine;
using UnityEngine.UI;

public class QueueItemScript : MonoBehaviour
{
	public Text SongTitleLabel;
	public Text AlbumTitleLabel;
	public Text SongNumberLabel;
	public Text AlbumNumberLabel;
	public Mp3File Mp3File;

	public void Start()
	{
		// Mp3File must be set before Start runs, or the row keeps its prefab text.
		if (Mp3File == null) return;

		if (SongTitleLabel != null)
		{
			SongTitleLabel.text = Mp3File.Mp3Data.Tag.Title;
		}

		if (AlbumTitleLabel != null)
		{
			AlbumTitleLabel.text = Mp3File.Mp3Data.Tag.Album;
		}

		if (AlbumNumberLabel != null)
		{
			// "#,#" has no zero placeholder, so 0 prints as an empty string, while 1200 prints as
			// "1,200".
			AlbumNumberLabel.text = Mp3File.ParentAlbum.AlbumNumber.ToString("#,#");
		}

		if (SongNumberLabel != null)
		{
			SongNumberLabel.text = Mp3File.SongNumber.ToString("#,#");
		}
	}
}

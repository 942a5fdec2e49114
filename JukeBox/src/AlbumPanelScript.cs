/*
 * Fills one album panel with the album's number, title and cover image, plus a scrollable list of
 * buttons that queue its songs. Because PopulateAlbumPanel is called again whenever the panel is
 * reused, it first destroys the old song items and the cover objects it made last time. A null or
 * song-less album leaves the panel blank with the stock blank-cd sprite.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AlbumPanelScript : MonoBehaviour {

    public Text AlbumNumberLabel;
    public Text AlbumTitleLabel;
    public GameObject SongListItemPrefab;
    public Transform SongListContentPanel;
    public ScrollRect ScrollView;
    public Image AlbumCover;
    public Transform DimPanel;

    /// <summary>
    /// Cover texture and sprite made by the last fill, kept so the next fill can destroy them. They
    /// are null when a stock sprite was used.
    /// </summary>
    private Texture2D m_coverTexture = null;
    private Sprite m_coverSprite = null;

    public void PopulateAlbumPanel(Mp3Album p_album)
    {
        GameObject l_songItem = null;
        SongItemScript l_songItemScript = null;
        string l_folder = string.Empty;
        FileInfo l_mp3File = null;
        Texture2D texture = null;
        Sprite l_sprite = null;
        byte[] l_imageByte;
        Mp3File l_song = null;

        for (int i = SongListContentPanel.transform.childCount - 1; i >= 0; i--)
        {
            GameObject l_deletePanel = SongListContentPanel.transform.GetChild(i).gameObject;
            GameObject.Destroy(l_deletePanel);
        }

        // The cover made for the album shown before is released, since each refill makes a new one.
        Destroy(m_coverSprite);
        Destroy(m_coverTexture);

        // An album without songs has nothing to show, so it is blanked like a missing one.
        if (p_album == null || p_album.SongList.Count == 0)
        {
            AlbumNumberLabel.text = string.Empty;
            AlbumTitleLabel.text = string.Empty;
            if (AlbumCover != null)
            {
                AlbumCover.sprite = Resources.Load<Sprite>("Sprites/blank-cd");
            }
            return;
        }

        // Grouped format, so 1234 shows as 1,234; HighlightAlbum strips the commas before
        // matching.
        AlbumNumberLabel.text = p_album.AlbumNumber.ToString("#,#");
        AlbumTitleLabel.text = p_album.AlbumName;

        if (AlbumCover != null)
        {
            // The cover comes from the first song: its embedded tag picture if present, otherwise
            // the first .jpg in that song's folder, otherwise blank-cd. Tag data is read on demand
            // and cached on the song.
            l_song = p_album.SongList[0];
            if (l_song.Mp3Data == null)
            {
                l_song.Mp3Data = ApplicationSettings.GetMp3TagFromFile(l_song.FileName);
            }
            l_mp3File = new FileInfo(l_song.FileName);
            l_folder = l_mp3File.Directory.FullName;
            if (l_song.Mp3Data != null && l_song.Mp3Data.Tag.Pictures.Length > 0)
            {
                l_imageByte = l_song.Mp3Data.Tag.Pictures[0].Data.Data;
                // When LoadImage succeeds it replaces the initial size with the decoded image's
                // size. The sprite covers the whole texture, with its pivot at the top-right
                // corner.
                texture = new Texture2D(AlbumCover.mainTexture.width, AlbumCover.mainTexture.height);
                texture.LoadImage(l_imageByte);
                l_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(1, 1));
                AlbumCover.sprite = l_sprite;
            }
            else
            {
                string[] images = Directory.GetFiles(l_folder, "*.jpg", SearchOption.TopDirectoryOnly);
                if (images.Length > 0)
                {
                    l_imageByte = File.ReadAllBytes(images[0]);
                    texture = new Texture2D(AlbumCover.mainTexture.width, AlbumCover.mainTexture.height);
                    texture.LoadImage(l_imageByte);
                    l_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(1, 1));
                    AlbumCover.sprite = l_sprite;
                }
                else
                {
                    AlbumCover.sprite = Resources.Load<Sprite>("Sprites/blank-cd");
                }

            }
            // On the blank-cd path both locals are still null, so the next fill never destroys the
            // shared resource sprite.
            m_coverTexture = texture;
            m_coverSprite = l_sprite;
        }

        if (p_album.SongList.Count > 0)
        {
            l_songItem = Instantiate(SongListItemPrefab);
            l_songItemScript = l_songItem.GetComponent<SongItemScript>();
            l_songItemScript.SongNameLabel.text = "All Tracks";
            l_songItemScript.SongNumberLabel.text = "0";
            // The All Tracks entry queues song number 0 of the whole album.
            l_songItemScript.button.onClick.AddListener(() => ButtonClicked(p_album.AlbumNumber, 0));
            l_songItem.transform.SetParent(SongListContentPanel);
            l_songItem.transform.localScale = new Vector3(1, 1, 1);

        }

        foreach (Mp3File item in p_album.SongList)
        {
            if (item.Mp3Data == null)
            {
                item.Mp3Data = ApplicationSettings.GetMp3TagFromFile(item.FileName);
            }

            l_songItem = Instantiate(SongListItemPrefab);
            l_songItemScript = l_songItem.GetComponent<SongItemScript>();
            // A song with no readable tag title shows its FileName value instead.
            if (item.Mp3Data == null || item.Mp3Data.Tag == null || item.Mp3Data.Tag.Title == null)
            {
                l_songItemScript.SongNameLabel.text = item.FileName;
            }
            else
            {
                l_songItemScript.SongNameLabel.text = item.Mp3Data.Tag.Title;
            }
            // Copied into per-iteration locals so each button's listener queues its own song.
            var albumNumber = p_album.AlbumNumber;
            var songNumber = item.SongNumber;
            l_songItemScript.SongNumberLabel.text = item.SongNumber.ToString();
            l_songItemScript.button.onClick.AddListener(() => ButtonClicked(albumNumber, songNumber));
            l_songItem.transform.SetParent(SongListContentPanel);
            l_songItem.transform.localScale = new Vector3(1, 1, 1);
        }

    }

    /// <summary>
    /// Click handler for every song item; passes the album and song number to
    /// ApplicationSettings.QueueSong.
    /// </summary>
    private void ButtonClicked(int p_albumNumber, int p_songNumber)
    {
        ApplicationSettings.QueueSong(p_albumNumber, p_songNumber);
    }

    void Update()
    {

    }

}

/*
 * Drives playback and the now-playing panel. Each frame, once ApplicationSettings.Initialized is
 * set and Quitting is not, Update either refreshes the time display while the player is busy or,
 * when it is idle, starts the next song: the front of SongQueue if any, otherwise a random song
 * from FilteredAlbumList. LoadSong reads the tag, fills the labels and cover art, starts the
 * player, then applies the length limits from the settings and updates the play statistics. The
 * cover texture and sprite made for one song are kept in fields so the next load can destroy them.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;

public class CurrentAlbumScript : MonoBehaviour
{
    public Image AlbumCover;
    public Text SongTitleLabel;
    public Text AlbumTitleLabel;
    public Text ArtistLabel;
    public Text AdditionalInformationLabel;
    public Text PlayingInformationLabel;
	public Text SongStatsLabel;
	public Text JukeStatsLabel;
	public Text InfoLineLabel;

    private Texture2D m_coverTexture = null;
    private Sprite m_coverSprite = null;

    void Start()
    {
		SongTitleLabel.text = string.Empty;
        AlbumTitleLabel.text = string.Empty;
        ArtistLabel.text = string.Empty;
		AdditionalInformationLabel.text = string.Empty;
		PlayingInformationLabel.text = string.Empty;
		SongStatsLabel.text = string.Empty;
		JukeStatsLabel.text = string.Empty;
		if (ApplicationSettings.IsTouchEnabled())
		{
			InfoLineLabel.text = "Touch HERE for more options!";
		}
		else
		{
			InfoLineLabel.text = "Press MENU button for more options!";
		}
    }

    void Update()
    {
        if (!ApplicationSettings.Initialized)
            return;
        if (ApplicationSettings.Quitting)
            return;
		uAudio.uAudioPlayer songPlayer = (uAudio.uAudioPlayer)FindObjectOfType(typeof(uAudio.uAudioPlayer));
		// Ready counts as busy, so a file that is loaded but not yet playing isn't replaced; the
		// label shows total then elapsed time, e.g. "00:03:45 [00:01:02]".
		if (songPlayer.IsPlaying || songPlayer.PlaybackState == uAudio.uAudio_backend.PlayBackState.Ready)
        {
			PlayingInformationLabel.text = string.Format("{0:00}:{1:00}:{2:00} [{3:00}:{4:00}:{5:00}]", songPlayer.TotalTime.Hours, songPlayer.TotalTime.Minutes, songPlayer.TotalTime.Seconds, songPlayer.CurrentTime.Hours, songPlayer.CurrentTime.Minutes, songPlayer.CurrentTime.Seconds);
        }
        else
        {
            PlayingInformationLabel.text = "No Song Selected";
            if (ApplicationSettings.SongQueue.Count > 0)
            {
                // The item leaves the queue even when LoadSong rejects it, so a bad or
                // out-of-length song can't block the queue; the next frame moves on.
                LoadSong(ApplicationSettings.SongQueue[0].Mp3File, false);
                ApplicationSettings.SongQueue.RemoveAt(0);
				QueuePanelScript.Instance().PopulateQueuePanel();
			}
            else
            {
                PickRandomSong();
            }
        }
    }

    /// <summary>
    /// Picks an album uniformly, then a song within it, so songs on short albums come up more often
    /// than those on long ones. Random.Range with ints excludes the upper bound, so every index is
    /// valid.
    /// </summary>
    private void PickRandomSong()
    {
        int randomAlbum = 0;
        int randomSong = 0;
		int counter = 0;
        Mp3Album album = null;
        //Pick Random Song
        if (ApplicationSettings.FilteredAlbumList.Count == 0)
        {
            return;
        }
        randomAlbum = UnityEngine.Random.Range(0, ApplicationSettings.FilteredAlbumList.Count);
        album = ApplicationSettings.FilteredAlbumList[randomAlbum];
        while (album.SongList.Count == 0)
        {
            randomAlbum = UnityEngine.Random.Range(0, ApplicationSettings.FilteredAlbumList.Count);
            album = ApplicationSettings.FilteredAlbumList[randomAlbum];
			counter++;
			// After 101 redraws that all hit empty albums it gives up for this frame; Update calls
			// again next frame while the player stays idle.
			if (counter > 100)
			{
				return;
			}
		}
        randomSong = UnityEngine.Random.Range(0, album.SongList.Count);
        LoadSong(album.SongList[randomSong], true);
    }

    public void LoadSong(Mp3File p_mp3File, bool p_isRandom)
    {
        uAudio.uAudioPlayer songPlayer;
        string filename = p_mp3File.FileName;
		string songLocation = string.Empty;
		FileInfo fileInfo = null;
        TagLib.File tagData = null;
        Texture2D texTmp = null;
        Sprite sp = null;
        byte[] imageData;
		SongStats stats = null;
		string songLengthString = string.Empty;
		TimeSpan songLengthTimeSpan = TimeSpan.MinValue;
		bool skipSong = false;

		ApplicationSettings.WriteLog(string.Format("Loading MP3 File: {0}, isRandom={1}", p_mp3File.FileName, p_isRandom));
		fileInfo = new FileInfo(filename);
		// The song's folder is kept for the cover-art fallback below.
		songLocation = fileInfo.Directory.FullName;

        if (p_mp3File.Mp3Data == null)
        {
            p_mp3File.Mp3Data = ApplicationSettings.GetMp3TagFromFile(filename);
        }
        tagData = p_mp3File.Mp3Data;
        // A file whose tag can't be read is already on the bad list; it is left out, so the next
        // song follows.
        if (tagData == null)
        {
            return;
        }

        songPlayer = (uAudio.uAudioPlayer)FindObjectOfType(typeof(uAudio.uAudioPlayer));
        if (SongTitleLabel != null)
        {
		    SongTitleLabel.text = tagData.Tag.Title;
        }
        if (AlbumTitleLabel != null)
        {
            AlbumTitleLabel.text = string.Format("<color=#FFFFFF>Album:</color> {0}", tagData.Tag.Album);
        }
        if (ArtistLabel != null)
        {
            ArtistLabel.text = string.Format("<color=#FFFFFF>Artist:</color> {0}", tagData.Tag.FirstAlbumArtist);
        }
        if (AdditionalInformationLabel != null)
        {
            AdditionalInformationLabel.text = string.Format("\n<color=#FFFFFF>Album #:</color> {0}\n<color=#FFFFFF>Song #:</color> {1}", p_mp3File.ParentAlbum.AlbumNumber, p_mp3File.SongNumber);
            if (tagData.Tag.Year != 0)
            {
                AdditionalInformationLabel.text += string.Format("\n<color=#FFFFFF>Year:</color> {0}", tagData.Tag.Year);
            }
            if (p_mp3File.Genre != string.Empty)
            {
			    AdditionalInformationLabel.text += string.Format("\n<color=#FFFFFF>Genre:</color> {0}", p_mp3File.Genre);
			}
		}

		if (AlbumCover != null)
        {
            // The cover made for the song before is released, since each song makes a new one.
            Destroy(m_coverSprite);
            Destroy(m_coverTexture);
		    if (tagData.Tag.Pictures.Length > 0)
            {
				imageData = tagData.Tag.Pictures[0].Data.Data;
				// The starting size comes from the current cover; Texture2D.LoadImage replaces it
				// with the image's own dimensions. The sprite pivot (1,1) is the top-right corner.
				texTmp = new Texture2D(AlbumCover.mainTexture.width, AlbumCover.mainTexture.height);
                texTmp.LoadImage(imageData);
                sp = Sprite.Create(texTmp, new Rect(0, 0, texTmp.width, texTmp.height), new Vector2(1, 1));
                AlbumCover.sprite = sp;
            }
            else
            {
                // Without embedded art, the first .jpg that Directory.GetFiles returns from the
                // song's folder is used, then the blank-cd resource.
                string[] covers = Directory.GetFiles(songLocation, "*.jpg", SearchOption.TopDirectoryOnly);
                if (covers.Length > 0)
                {
                    imageData = File.ReadAllBytes(covers[0]);
                    texTmp = new Texture2D(AlbumCover.mainTexture.width, AlbumCover.mainTexture.height);
                    texTmp.LoadImage(imageData);
                    sp = Sprite.Create(texTmp, new Rect(0, 0, texTmp.width, texTmp.height), new Vector2(1, 1));
                    AlbumCover.sprite = sp;
                }
                else
                {
                    AlbumCover.sprite = Resources.Load<Sprite>(@"Sprites/blank-cd");
                }
            }
            // On the blank-cd path texTmp and sp are still null, so the shared resource sprite is
            // never stored here and never destroyed on the next load.
            m_coverTexture = texTmp;
            m_coverSprite = sp;
        }

        songPlayer.LoadFile(filename);
        songPlayer.Play();

		// Minimum length defaults to 30 s and an unparsable setting falls back to it; "00:02:00"
		// would skip anything under two minutes.
		songLengthString = ApplicationSettings.GetMinSongLength("00:00:30");
		if (!TimeSpan.TryParse(songLengthString, out songLengthTimeSpan))
		{
			songLengthTimeSpan = TimeSpan.Parse("00:00:30");
		}
		if (songPlayer.TotalTime.TotalSeconds < songLengthTimeSpan.TotalSeconds)
		{
			ApplicationSettings.WriteLog(string.Format("MP3 skipped, too short. ({0})", p_mp3File.FileName));
			skipSong = true;
			// A stopped player makes Update see it idle next frame and pick another song.
			songPlayer.Stop();
		}

		// Maximum length defaults to one hour with the same fallback; both checks use TotalTime as
		// reported after LoadFile.
		songLengthString = ApplicationSettings.GetMaxSongLength("01:00:00");
		if (!TimeSpan.TryParse(songLengthString, out songLengthTimeSpan))
		{
			songLengthTimeSpan = TimeSpan.Parse("01:00:00");
		}
		if (songPlayer.TotalTime.TotalSeconds > songLengthTimeSpan.TotalSeconds)
		{
			ApplicationSettings.WriteLog(string.Format("MP3 skipped, too long. ({0})", p_mp3File.FileName));
			skipSong = true;
			songPlayer.Stop();
		}

		// Only songs within the length limits are counted and recorded as the current song.
		if (!skipSong)
        {
			ApplicationSettings.CurrentSong = p_mp3File;
            ApplicationSettings.JukeStats.SongsPlayed++;
            if (p_isRandom)
            {
                ApplicationSettings.JukeStats.RandomSongsPlayed++;
            }
			//If we're not playing, this is likely a track that needs to be ignored
			if (!songPlayer.IsPlaying || songPlayer.PlaybackState == uAudio.uAudio_backend.PlayBackState.Unknown || songPlayer.TotalTime.TotalSeconds < 1)
			{
				ApplicationSettings.WriteLog(string.Format("Problematic MP3 Detected! ({0})", p_mp3File.FileName));
				ApplicationSettings.AddBadFile(p_mp3File.FileName, true);
				songPlayer.Stop();
			}
			// Adds the song's full length, not the time actually listened.
			ApplicationSettings.JukeStats.PlayTime += songPlayer.TotalTime;
			//Get life long song stats, and set song label
			if (!ApplicationSettings.SongStats.ContainsKey(filename.ToLower()))
            {
                stats = new SongStats();
                stats.SongFilename = filename;
                stats.PlayCount = 1;
                stats.SkipCount = 0;
                ApplicationSettings.SongStats.Add(filename.ToLower(), stats);
            }
            else
            {
                stats = ApplicationSettings.SongStats[filename.ToLower()];
                stats.PlayCount++;
            }
            // "#,#" groups thousands, so 1234 plays show as "1,234" in a culture that uses commas.
            SongStatsLabel.text = string.Format("Played: {0:#,#}, Skipped: {1:#,#}", stats.PlayCount, stats.SkipCount);
        }
        // Updated even for skipped songs, so it always reflects the current counters.
        JukeStatsLabel.text = string.Format("Songs Played: {0:#,#}, Random Songs Played: {1:#,#}", ApplicationSettings.JukeStats.SongsPlayed, ApplicationSettings.JukeStats.RandomSongsPlayed);
    }

}

/*
 * Holds the jukebox's shared state in static fields and saves it as text files in one data folder
 * under the common application data directory. Load methods read the settings ini, key bindings,
 * play lists, file and album lists, statistics and the MP3 tag cache into these collections. Typed
 * getters then read values back from Settings and return the caller's default when a key is absent
 * or won't parse. Settings and key bindings are keyed by lower-cased names, so LoadSettings and
 * LoadKeyBindings must run before the getters and SetupKeyCodes. PreShutDown writes lists and
 * statistics back, and RestartJuke saves, clears everything and reloads scene 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ApplicationSettings
{
	public const string VERSION_NUMBER = "1.3";
	/// <summary>
	/// Each name starts with a backslash because GetFullDataPath appends it straight onto the
	/// folder path and then turns every backslash into the platform's directory separator.
	/// </summary>
	private const string VOLUME_FILENAME = @"\SimpleJukeBoxVolume.txt";
	private const string KEY_FILENAME = @"\SimpleJukeBoxKeys.txt";
	private const string MAIN_SETTINGS_FILENAME = @"\SimpleJukeBox.ini";
	private const string BAD_FILES_LIST = @"\SimpleJukeBoxBadFileList.txt";
	private const string IGNORE_FILES_LIST = @"\SimpleJukeBoxIgnoreFileList.txt";
	private const string IGNORE_ALBUM_LIST = @"\SimpleJukeBoxIgnoreAlbumList.txt";
	private const string JUKE_STATS_FILENAME = @"\SimpleJukeBoxStats.txt";
	private const string SONG_STATS_FILENAME = @"\SimpleJukeBoxPlayStats.txt";
	private const string MP3_CACHE_FILENAME = @"\SimpleJukeBoxCache.txt";
	private const string RUN_LOG_FILENAME = @"\SimpleJukeBoxRunLog.txt";
	private const string PLAY_LIST_FILENAME = @"\SimpleJukeBoxPlayLists.txt";

    /// <summary>
    /// Set by CurrentAlbumScript.LoadSong only when a song passes the length checks.
    /// </summary>
    public static Mp3File CurrentSong = null;
    /// <summary>
    /// Flattened from the ini as "section.key" in lower case, e.g. mp3path under [General] becomes
    /// "general.mp3path"; values stay raw strings and each getter parses its own.
    /// </summary>
    public static Dictionary<string, string> Settings = new Dictionary<string, string>();
    /// <summary>
    /// Lower-cased key names mapped to the raw value text from the keys file; GetKeyCode converts
    /// the text to an int.
    /// </summary>
    public static Dictionary<string, string> KeyBindings = new Dictionary<string, string>();
    /// <summary>
    /// QueueSong indexes this list with the album number minus one, so its order fixes the
    /// one-based album numbers passed to QueueSong.
    /// </summary>
    public static List<Mp3Album> NumericAlbumList = new List<Mp3Album>();
    /// <summary>
    /// PickRandomSong draws albums from this list when the queue is empty.
    /// </summary>
    public static List<Mp3Album> FilteredAlbumList = new List<Mp3Album>();
    /// <summary>
    /// Play list name mapped to its entry lines in file order.
    /// </summary>
    public static Dictionary<string, List<string>> PlayLists = new Dictionary<string, List<string>>();
    /// <summary>
    /// Keyed by the lower-cased file name; SaveMp3Cache writes the file name in its own case as the
    /// first field of each line, and LoadMp3Cache keys it by that name lower-cased.
    /// </summary>
    public static Dictionary<string, Mp3File> Mp3Cache = new Dictionary<string, Mp3File>();
    /// <summary>
    /// Consumed from the front: CurrentAlbumScript.Update loads item 0 and removes it whenever the
    /// player is idle.
    /// </summary>
    public static List<QueueItem> SongQueue = new List<QueueItem>();
	/// <summary>
	/// Only cleared on restart.
	/// </summary>
	public static List<QueueItem> PreviousSongs = new List<QueueItem>();
	public static JukeBoxStats JukeStats = new JukeBoxStats();
	/// <summary>
	/// Keyed by lower-cased file name; SongStats.SongFilename keeps the original case for saving.
	/// </summary>
	public static Dictionary<string, SongStats> SongStats = new Dictionary<string, SongStats>();
	/// <summary>
	/// The three name lists hold lower-cased entries, and the Add methods lower-case their input
	/// before the Contains check, so a name added through them appears once.
	/// </summary>
	public static List<string> BadFileList = new List<string>();
	public static List<string> IgnoreFileList = new List<string>();
	public static List<string> IgnoreAlbumList = new List<string>();
	public static int SongCount = 0;
    /// <summary>
    /// CurrentAlbumScript.Update does nothing until this is true; RestartJuke sets it back to
    /// false.
    /// </summary>
    public static bool Initialized = false;
    public static bool Quitting = false;
    /// <summary>
    /// These key fields hold UnityEngine.KeyCode values cast to int; they stay 0 until
    /// SetupKeyCodes fills them.
    /// </summary>
    public static int NextPageKey = 0;
    public static int PreviousPageKey = 0;
    public static int PauseKey = 0;
    public static int VolumeUpKey = 0;
    public static int VolumeDownKey = 0;
	public static int EscapeKey = 0;
	public static int MenuKey = 0;
	public static int SkipKey = 0;
	public static int ZeroKey = 0;
	public static int OneKey = 0;
	public static int TwoKey = 0;
	public static int ThreeKey = 0;
	public static int FourKey = 0;
	public static int FiveKey = 0;
	public static int SixKey = 0;
	public static int SevenKey = 0;
	public static int EightKey = 0;
	public static int NineKey = 0;
	public static int AcceptKey = 0;
	public static int CancelKey = 0;
	public static int AlbumNumberSelected = 0;

	#region KeyCodes
	/// <summary>
	/// Looks up the lower-cased name, so "NextPageKey" matches a "nextpagekey" line; a value
	/// Convert.ToInt32 rejects, such as "RightArrow", is logged and the default returned. The
	/// stored value must therefore be the numeric KeyCode.
	/// </summary>
	public static int GetKeyCode(string p_keyName, int p_default)
    {
        if (KeyBindings.ContainsKey(p_keyName.ToLower()))
        {
            try
            {
                return Convert.ToInt32(KeyBindings[p_keyName.ToLower()]);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                WriteLog(p_keyName + " = " + p_default);
            }
        }
        return p_default;
    }
	#endregion

	#region Settings
	/// <summary>
	/// Returns the setting as unparsed text; LoadSong parses it as a TimeSpan and applies its own
	/// fallback when that fails.
	/// </summary>
	public static string GetMinSongLength(string p_default)
	{
		if (Settings.ContainsKey("general.minsonglength"))
		{
			try
			{
				return Settings["general.minsonglength"];
			}
			catch
			{ }
		}
		return p_default;
	}

	public static string GetMaxSongLength(string p_default)
	{
		if (Settings.ContainsKey("general.maxsonglength"))
		{
			try
			{
				return Settings["general.maxsonglength"];
			}
			catch
			{ }
		}
		return p_default;
	}

	/// <summary>
	/// A value that isn't an integer, e.g. "wide", gives the default rather than an exception.
	/// </summary>
	public static int GetScreenWidth(int p_default)
	{
		int conversionTest = 0;
        if (Settings.ContainsKey("general.screenwidth"))
		{
            try
            {
                if (int.TryParse(Settings["general.screenwidth"], out conversionTest))
                {
                    return conversionTest;
                }
                else
                {
                    return p_default;
                }
            }
            catch
            { }
		}
		return p_default;
	}

	public static int GetScreenHeight(int p_default)
	{
        int conversionTest = 0;
		if (Settings.ContainsKey("general.screenheight"))
        {
			try
			{
                if (int.TryParse(Settings["general.screenheight"], out conversionTest))
                {
                    return conversionTest;
                }
                else
                {
                    return p_default;
                }
            }
			catch
			{ }
		}
		return p_default;
	}

	/// <summary>
	/// Convert.ToInt32 throws on text such as "fast"; the catch turns that into the default.
	/// </summary>
	public static int GetAlbumFlipSpeed(int p_default)
	{
		if (Settings.ContainsKey("general.flipspeed"))
		{
			try
			{
				return Convert.ToInt32(Settings["general.flipspeed"]);
			}
			catch
			{ }
		}
		return p_default;
	}

	/// <summary>
	/// float.Parse uses the current culture's number format; text it can't parse yields the
	/// default.
	/// </summary>
	public static float GetAnimationSpeed(float p_default)
	{
		if (Settings.ContainsKey("general.animationspeed"))
		{
			try
			{
				return float.Parse(Settings["general.animationspeed"]);
			}
			catch
			{ }
		}
		return p_default;
	}

	/// <summary>
	/// Convert.ToBoolean accepts "true" or "false" in any case with surrounding spaces; anything
	/// else, such as "yes" or "1", throws and gives false.
	/// </summary>
	public static bool IsDebugMode()
    {
        if (Settings.ContainsKey("general.debugmode"))
		{
			try
			{
				return Convert.ToBoolean(Settings["general.debugmode"]);
			}
			catch
			{ }
		}
        return false;
    }

	public static bool IsTouchEnabled()
	{
		if (Settings.ContainsKey("general.enabletouchfeatures"))
		{
			try
			{
				return Convert.ToBoolean(Settings["general.enabletouchfeatures"]);
			}
			catch
			{ }
		}
		return false;
	}

	/// <summary>
	/// Empty string when the ini has no general.mp3path entry.
	/// </summary>
	public static string PathToMp3Files
    {
        get
        {
            if (Settings.ContainsKey("general.mp3path"))
            {
                return Settings["general.mp3path"];
            }
            return string.Empty;
        }
    }
	#endregion

	#region Volume
	/// <summary>
	/// Read from its own file on every get; a missing file, a read error or non-integer text gives
	/// 50. No range is enforced in either direction.
	/// </summary>
	public static int VolumeLevel
    {
        get
        {
            string fullpath = string.Empty;
            string Vol = string.Empty;
            int VolNum = 0;
            fullpath = GetFullDataPath(VOLUME_FILENAME);
            try
            {
                if (File.Exists(fullpath))
                {
                    Vol = File.ReadAllText(fullpath);
                    if (int.TryParse(Vol, out VolNum))
                    {
                        return VolNum;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return 50;
        }
        // Write errors are swallowed, so a failed save leaves the previous file value for the next
        // get.
        set
        {
            string fullpath = string.Empty;
            try
            {
                fullpath = GetFullDataPath(VOLUME_FILENAME);
                File.WriteAllText(fullpath, value.ToString());
            }
            catch (Exception ex)
            {
            }
        }
    }
	#endregion

	#region File Handing
	/// <summary>
	/// Echoes the entry to the Unity console, then appends it to the run log, creating the file
	/// with this first entry if it doesn't exist. Nothing is caught here, so a file error reaches
	/// the caller.
	/// </summary>
	public static void WriteLog(string p_logEntry)
    {
        string fullpath = string.Empty;
        string fullentry = string.Format("{0:yyyy-MM-dd hh:mm:ss.ttt} : {1}", DateTime.Now, p_logEntry);
        Debug.Log(fullentry);
        fullpath = GetFullDataPath(RUN_LOG_FILENAME);
        if (File.Exists(fullpath))
        {
            using (var sw = File.AppendText(fullpath))
            {
                sw.WriteLine(fullentry);
            }
        }
        else
        {
            File.WriteAllText(fullpath, string.Format("{0}\n", fullentry));
        }
    }

	public static void DeleteRunLog()
	{
		string fullpath = string.Empty;
        fullpath = GetFullDataPath(RUN_LOG_FILENAME);
		if (File.Exists(fullpath))
		{
			File.Delete(fullpath);
		}
    }

	/// <summary>
	/// Builds "&lt;CommonApplicationData&gt;\ClassicSoft\SimpleJukeBox" plus the file name, then
	/// swaps every backslash for the platform separator, so "\SimpleJukeBox.ini" ends as
	/// "/SimpleJukeBox.ini" where the separator is "/". The folder is created on demand, so callers
	/// can write without checking it exists.
	/// </summary>
	private static string GetFullDataPath(string p_filename)
	{
		string finalPath = string.Empty;
		string appPath = string.Empty;
		appPath = string.Format(@"{0}\ClassicSoft\SimpleJukeBox", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Replace('\\', Path.DirectorySeparatorChar);
		finalPath = string.Format(@"{0}{1}", appPath, p_filename).Replace('\\', Path.DirectorySeparatorChar);
		if (!Directory.Exists(appPath))
		{
			Directory.CreateDirectory(appPath);
		}
		return finalPath;
	}
	#endregion

	#region Settings and Key Handling
	/// <summary>
	/// Skips "#" and blank lines, treats "[Section]" as the current section and stores "key =
	/// value" lines as "section.key" in lower case. The first value for a key wins and later
	/// duplicates are ignored; lines before any header get an empty section, e.g. ".mp3path". A
	/// missing file leaves Settings as it was.
	/// </summary>
	public static void LoadSettings()
    {
        string fullPath = string.Empty;
        string[] settingsSuperList;
        string settingName = String.Empty;
        string settingSubName = String.Empty;
        string settingValue = String.Empty;
        fullPath = GetFullDataPath(MAIN_SETTINGS_FILENAME);
        if (File.Exists(fullPath))
        {
            settingsSuperList = File.ReadAllLines(fullPath);
            foreach (string entry in settingsSuperList)
            {
                if (entry.StartsWith("#") || entry.Trim() == string.Empty)
                {
                    continue;
                }
                if (entry.StartsWith("["))
                {
                    // For "[General]" LastIndexOf gives 8, so Substring(1, 7) yields "General".
                    settingName = entry.Substring(1, entry.LastIndexOf("]") - 1);
                }
                else if (entry.Contains("="))
                {
                    // Splits at the first "=", so a value may itself contain "="; TrimStart keeps
                    // any trailing spaces in the value.
                    settingSubName = entry.Substring(0, entry.IndexOf("=")).Trim();
                    settingValue = entry.Substring(entry.IndexOf("=") + 1).TrimStart();
                    if (!Settings.ContainsKey(string.Format("{0}.{1}", settingName, settingSubName).ToLower()))
                    {
                        Settings.Add(string.Format("{0}.{1}", settingName, settingSubName).ToLower(), settingValue);
                    }
                }
            }
        }
        else
        {
        }
    }

	/// <summary>
	/// A "[Name]" line starts a list, with double quotes in the name turned into single quotes;
	/// every other non-comment, non-blank line is appended untrimmed to the current list. Lines
	/// before any header go under the empty name, and a repeated header keeps adding to the same
	/// list.
	/// </summary>
	public static void LoadPlayLists()
	{
		string fullPath = string.Empty;
		string[] playListLines;
		string playListName = String.Empty;

		fullPath = GetFullDataPath(PLAY_LIST_FILENAME);
		if (File.Exists(fullPath))
		{
			playListLines = File.ReadAllLines(fullPath);
			foreach (string entry in playListLines)
			{
				if (entry.StartsWith("#") || entry.Trim() == string.Empty)
				{
					continue;
				}
				if (entry.StartsWith("["))
				{
					playListName = entry.Substring(1, entry.LastIndexOf("]") - 1).Replace("\"", "'");
				}
                else
                {
					if (!PlayLists.ContainsKey(playListName))
					{
						PlayLists.Add(playListName, new List<string>());
					}							
					PlayLists[playListName].Add(entry);
				}
			}
		}
		else
		{
		}
	}

	/// <summary>
	/// Every line is lower-cased and appended, blanks included; loading does not clear the list
	/// first, which RestartJuke does before a reload.
	/// </summary>
	public static void LoadBadFileList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(BAD_FILES_LIST);
        if (File.Exists(fullPath))
        {
	        string[] badfiles = File.ReadAllLines(fullPath);
            foreach (string filename in badfiles)
            {
		        BadFileList.Add(filename.ToLower());
	        }
		}
	}

	public static void LoadIgnoreFileList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(IGNORE_FILES_LIST);
		if (File.Exists(fullPath))
		{
			string[] ignorefiles = File.ReadAllLines(fullPath);
			foreach (string filename in ignorefiles)
			{
				IgnoreFileList.Add(filename.ToLower());
			}
		}
	}

	public static void LoadIgnoreAlbumList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(IGNORE_ALBUM_LIST);
		if (File.Exists(fullPath))
		{
			string[] ignorealbums = File.ReadAllLines(fullPath);
			foreach (string albumname in ignorealbums)
			{
				IgnoreAlbumList.Add(albumname.ToLower());
			}
		}
	}
	
	/// <summary>
	/// Each Save method overwrites its file with the whole in-memory list, one name per line.
	/// </summary>
	public static void SaveBadFileList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(BAD_FILES_LIST);
		File.WriteAllLines(fullPath, BadFileList.ToArray());
	}

	public static void SaveIgnoreFileList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(IGNORE_FILES_LIST);
		File.WriteAllLines(fullPath, IgnoreFileList.ToArray());
	}

	public static void SaveIgnoreAlbumList()
	{
		string fullPath = string.Empty;

		fullPath = GetFullDataPath(IGNORE_ALBUM_LIST);
		File.WriteAllLines(fullPath, IgnoreAlbumList.ToArray());
	}

	/// <summary>
	/// Reads "name=value" lines, matching names case-insensitively; the three counters are set only
	/// when the value parses as an int, and unknown names are ignored. PlayTime bypasses the int
	/// test and goes through TimeSpan.TryParse, e.g. "PlayTime=01:02:03" gives 1 h 2 min 3 s.
	/// </summary>
	public static void LoadJukeStats()
	{
		string fullPath = string.Empty;
		string[] superList;
		string statName = string.Empty;
		string statValue = string.Empty;
		int intValue = 0;
		TimeSpan timeValue = TimeSpan.MinValue;

		fullPath = GetFullDataPath(JUKE_STATS_FILENAME);
		if (File.Exists(fullPath))
		{
			superList = File.ReadAllLines(fullPath);
			foreach (string entry in superList)
			{
				if (entry.Contains("="))
				{
					statName = entry.Substring(0, entry.IndexOf("=")).Trim();
					statValue = entry.Substring(entry.IndexOf("=") + 1).TrimStart();
					if (int.TryParse(statValue, out intValue) || statName.ToLower() == "playtime")
					{
						switch (statName.ToLower())
						{
							case "badsongs":
								JukeStats.BadSongs = intValue;
								break;
							case "randomsongsplayed":
								JukeStats.RandomSongsPlayed = intValue;
								break;
							case "songsplayed":
								JukeStats.SongsPlayed = intValue;
								break;
							case "playtime":
								if (TimeSpan.TryParse(statValue, out timeValue))
								{
									JukeStats.PlayTime = timeValue;
								}
								break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes the four names LoadJukeStats understands; TimeSpan's default text, e.g. "1.02:03:04"
	/// past a day, parses back with TimeSpan.TryParse.
	/// </summary>
	public static void SaveJukeStats()
	{
		string fullPath = string.Empty;
		StringBuilder sb = new StringBuilder();
		fullPath = GetFullDataPath(JUKE_STATS_FILENAME);

		sb.AppendLine(string.Format("BadSongs={0}", JukeStats.BadSongs));
		sb.AppendLine(string.Format("RandomSongsPlayed={0}", JukeStats.RandomSongsPlayed));
		sb.AppendLine(string.Format("SongsPlayed={0}", JukeStats.SongsPlayed));
		sb.AppendLine(string.Format("PlayTime={0}", JukeStats.PlayTime));
		File.WriteAllText(fullPath, sb.ToString());
	}

	/// <summary>
	/// Expects "file|plays|skips" lines; any line with a different field count, such as a file name
	/// containing "|", is skipped. The first line for each lower-cased name wins, and a count that
	/// won't parse is left unassigned.
	/// </summary>
	public static void LoadPlayStats()
	{
		string fullPath = string.Empty;
		string[] superList, lineEntries;
		int conversionTest = 0;
		SongStats songStats = null;

		//Load File
		fullPath = GetFullDataPath(SONG_STATS_FILENAME);
		if (File.Exists(fullPath))
		{
			superList = File.ReadAllLines(fullPath);
			foreach (string entry in superList)
			{
				lineEntries = entry.Split('|');
				if (!SongStats.ContainsKey(lineEntries[0].ToLower()) && lineEntries.Length == 3)
				{
					songStats = new SongStats();
					songStats.SongFilename = lineEntries[0];
					if (int.TryParse(lineEntries[1], out conversionTest))
					{
						songStats.PlayCount = conversionTest;
					}
					if (int.TryParse(lineEntries[2], out conversionTest))
					{
						songStats.SkipCount = conversionTest;
					}
					SongStats.Add(lineEntries[0].ToLower(), songStats);
				}
			}
		}
	}

	/// <summary>
	/// Rewrites the whole file with one line per entry in the order LoadPlayStats reads.
	/// </summary>
	public static void SavePlayStats()
	{
		string fullPath = string.Empty;
		StringBuilder sb = new StringBuilder();
		SongStats songStats = null;
		fullPath = GetFullDataPath(SONG_STATS_FILENAME);

		foreach (string key in SongStats.Keys)
		{
			songStats = SongStats[key];
			// SongFilename is written in its own case; LoadPlayStats keys it by the lower-cased name.
			sb.AppendLine(string.Format("{0}|{1}|{2}", songStats.SongFilename, songStats.PlayCount, songStats.SkipCount));
		}
		File.WriteAllText(fullPath, sb.ToString());
	}

	/// <summary>
	/// Any line containing "=" becomes a binding, with no sections or comment handling; names are
	/// lower-cased and the first occurrence wins.
	/// </summary>
	public static void LoadKeyBindings()
    {
        string fullPath = string.Empty;
        string[] keysSuperList;
        string keyName = String.Empty;
        string keyValue = String.Empty;
        fullPath = GetFullDataPath(KEY_FILENAME);
        if (File.Exists(fullPath))
        {
            keysSuperList = File.ReadAllLines(fullPath);
            foreach (string entry in keysSuperList)
            {
                if (entry.Contains("="))
                {
                    keyName = entry.Substring(0, entry.IndexOf("=")).Trim();
                    keyValue = entry.Substring(entry.IndexOf("=") + 1).TrimStart();
                    if (!KeyBindings.ContainsKey(keyName.ToLower()))
                    {
                        KeyBindings.Add(keyName.ToLower(), keyValue);
                    }
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Writes "name = value" with the stored lower-cased names; LoadKeyBindings trims around the
    /// "=" when reading them back.
    /// </summary>
    public static void SaveKeyBindings()
    {
        string fullPath = string.Empty;
        List<string> newKeys = new List<string>();
        fullPath = GetFullDataPath(KEY_FILENAME);
        foreach (string skey in KeyBindings.Keys)
        {
            newKeys.Add(skey + " = " + KeyBindings[skey]);
        }
        File.WriteAllLines(fullPath, newKeys.ToArray());
    }

    /// <summary>
    /// Must run after LoadKeyBindings; each default is a Unity KeyCode cast to int, used when the
    /// name is missing or its value isn't numeric.
    /// </summary>
    public static void SetupKeyCodes()
    {
        NextPageKey = GetKeyCode("NextPageKey", (int)KeyCode.RightArrow);
        PreviousPageKey = GetKeyCode("PreviousPageKey", (int)KeyCode.LeftArrow);
        PauseKey = GetKeyCode("PauseKey", (int)KeyCode.Pause);
        VolumeUpKey = GetKeyCode("VolumeUpKey", (int)KeyCode.Home);
        VolumeDownKey = GetKeyCode("VolumeDownKey", (int)KeyCode.End);
        EscapeKey = GetKeyCode("EscapeKey", (int)KeyCode.Escape);
        MenuKey = GetKeyCode("MenuKey", (int)KeyCode.Space);
        SkipKey = GetKeyCode("SkipKey", (int)KeyCode.Tab);
        ZeroKey = GetKeyCode("ZeroKey", (int)KeyCode.Keypad0);
        OneKey = GetKeyCode("OneKey", (int)KeyCode.Keypad1);
        TwoKey = GetKeyCode("TwoKey", (int)KeyCode.Keypad2);
        ThreeKey = GetKeyCode("ThreeKey", (int)KeyCode.Keypad3);
        FourKey = GetKeyCode("FourKey", (int)KeyCode.Keypad4);
        FiveKey = GetKeyCode("FiveKey", (int)KeyCode.Keypad5);
        SixKey = GetKeyCode("SixKey", (int)KeyCode.Keypad6);
        SevenKey = GetKeyCode("SevenKey", (int)KeyCode.Keypad7);
        EightKey = GetKeyCode("EightKey", (int)KeyCode.Keypad8);
        NineKey = GetKeyCode("NineKey", (int)KeyCode.Keypad9);
        AcceptKey = GetKeyCode("AcceptKey", (int)KeyCode.KeypadPlus);
        CancelKey = GetKeyCode("CancelKey", (int)KeyCode.KeypadMinus);
    }
	#endregion

	#region Mp3 File Handling
	/// <summary>
	/// Any TagLib failure puts the file on the bad list, logs the message and returns null, so
	/// callers test for null instead of catching.
	/// </summary>
	public static TagLib.File GetMp3TagFromFile(string p_filename)
    {
        try
        {
            return TagLib.File.Create(p_filename);
        }
        catch (Exception ex)
        {
			AddBadFile(p_filename, true);
			WriteLog(string.Format("Error Reading MP3 Header from {0} Error was:{1}", p_filename, ex.Message));
            return null;
        }
    }

	/// <summary>
	/// Compares lower-cased names; a new name is appended and the whole list rewritten to disk
	/// straight away.
	/// </summary>
	public static void AddBadFile(string p_filename, bool p_saveList)
	{
		if (!BadFileList.Contains(p_filename.ToLower()))
		{
			BadFileList.Add(p_filename.ToLower());
			SaveBadFileList();
		}
	}

	public static void AddIgnoreFile(string p_filename, bool p_saveList)
	{
		if (!IgnoreFileList.Contains(p_filename.ToLower()))
		{
			IgnoreFileList.Add(p_filename.ToLower());
			SaveIgnoreFileList();
		}
	}

	public static void AddIgnoreAlbum(string p_albumName, bool p_saveList)
	{
		if (!IgnoreAlbumList.Contains(p_albumName.ToLower()))
		{
			IgnoreAlbumList.Add(p_albumName.ToLower());
			SaveIgnoreAlbumList();
		}
	}

	/// <summary>
	/// Removes only the file; entries already in Mp3Cache stay in memory until RestartJuke clears
	/// them.
	/// </summary>
	public static void DeleteMp3Cache()
	{
		string fullpath = string.Empty;
		WriteLog("Deleting Cache...");
		fullpath = GetFullDataPath(MP3_CACHE_FILENAME);
		if (File.Exists(fullpath))
		{
			File.Delete(fullpath);
		}
	}

	/// <summary>
	/// Saves the name lists and both statistics files; settings, key bindings and the MP3 cache are
	/// not written here.
	/// </summary>
	public static void PreShutDown()
	{
		SaveBadFileList();
		SaveIgnoreAlbumList();
		SaveIgnoreFileList();
		SaveJukeStats();
		SavePlayStats();
	}

	/// <summary>
	/// Saves first so the statistics aren't lost by the clears that follow. Static fields outlive a
	/// scene load, so every collection is emptied by hand before scene 0 is loaded in single mode,
	/// replacing all open scenes.
	/// </summary>
	public static void RestartJuke()
	{
		PreShutDown();
		Mp3Cache.Clear();
		NumericAlbumList.Clear();
		SongQueue.Clear();
		SongStats.Clear();
		Settings.Clear();
		KeyBindings.Clear();
		FilteredAlbumList.Clear();
		PlayLists.Clear();
		PreviousSongs.Clear();
		JukeStats.Clear();
		SongStats.Clear();
		BadFileList.Clear();
		IgnoreFileList.Clear();
		IgnoreAlbumList.Clear();
		AlbumNumberSelected = 0;
		SongCount = 0;
		// With this false, CurrentAlbumScript.Update stays idle until it is set again.
		Initialized = false;
		SceneManager.LoadScene(0, LoadSceneMode.Single);
	}

	/// <summary>
	/// Reads "file|title|album|artist|genre" lines; lines without exactly five fields are skipped
	/// and the first line per lower-cased name wins. The tag object itself isn't cached, so Mp3Data
	/// stays null until QueueSong or LoadSong reads it.
	/// </summary>
	public static void LoadMp3Cache()
	{
		string fullpath = string.Empty;
		string[] cacheLines, lineEntries;
		Mp3File mp3Data = null;

		//Load Existing Cache
		fullpath = GetFullDataPath(MP3_CACHE_FILENAME);
		if (File.Exists(fullpath))
		{
			cacheLines = File.ReadAllLines(fullpath);
			foreach (string entry in cacheLines)
			{
				lineEntries = entry.Split('|');
				if (!Mp3Cache.ContainsKey(lineEntries[0].ToLower()) && lineEntries.Length == 5)
				{
					mp3Data = new Mp3File();
					mp3Data.FileName = lineEntries[0];
					mp3Data.SongTitle = lineEntries[1];
					mp3Data.AlbumName = lineEntries[2];
					mp3Data.Artist = lineEntries[3];
					mp3Data.Genre = lineEntries[4];
					Mp3Cache.Add(lineEntries[0].ToLower(), mp3Data);
				}
			}
		}
	}

	/// <summary>
	/// Overwrites the file with one line per cached entry in the format LoadMp3Cache expects.
	/// </summary>
	public static void SaveMp3Cache()
	{
		string fullpath = string.Empty;
		StringBuilder sb = new StringBuilder();
		Mp3File mp3Data = null;
		fullpath = GetFullDataPath(MP3_CACHE_FILENAME);
		foreach (string key in Mp3Cache.Keys)
		{
			mp3Data = Mp3Cache[key];
			sb.AppendLine(string.Format("{0}|{1}|{2}|{3}|{4}", mp3Data.FileName, mp3Data.SongTitle, mp3Data.AlbumName, mp3Data.Artist, mp3Data.Genre));
		}
		File.WriteAllText(fullpath, sb.ToString());
	}
	#endregion

	#region Queue and Player Methods
	/// <summary>
	/// Both numbers are one-based, and song 0 means the whole album: album 3, song 0 queues every
	/// song of NumericAlbumList[2], while album 3, song 5 queues SongList[4]. An out-of-range
	/// number returns after logging, without touching the queue or the panel.
	/// </summary>
	public static void QueueSong(int p_albumNumber, int p_songNumber)
    {
        QueueItem orderItem = null;
        int albumNumber = p_albumNumber - 1;
        int songNumber = p_songNumber - 1;
        WriteLog(string.Format("Queuing: Album \"{0}\", Song #: \"{1}\"", p_albumNumber, p_songNumber));
        if (albumNumber < 0 || albumNumber >= NumericAlbumList.Count)
        {
            return;
        }
        if (songNumber == -1)
        {
            //All Songs From Album
            foreach (Mp3File mp3File in NumericAlbumList[albumNumber].SongList)
            {
                orderItem = new QueueItem();
                orderItem.Mp3Album = NumericAlbumList[albumNumber];
                orderItem.Mp3File = mp3File;
                // Reading the tag at queue time puts an unreadable file on the bad list early; the
                // item is still queued with null Mp3Data, and LoadSong tries the read again.
                if (orderItem.Mp3File.Mp3Data == null)
                {
                    orderItem.Mp3File.Mp3Data = GetMp3TagFromFile(orderItem.Mp3File.FileName);
                }
                SongQueue.Add(orderItem);
            }
        }
        else
        {
            //Single Song From Album
            if (songNumber < 0 || songNumber >= NumericAlbumList[albumNumber].SongList.Count)
            {
                return;
            }
            orderItem = new QueueItem();
            orderItem.Mp3Album = NumericAlbumList[albumNumber];
            orderItem.Mp3File = orderItem.Mp3Album.SongList[songNumber];
            if (orderItem.Mp3File.Mp3Data == null)
            {
                orderItem.Mp3File.Mp3Data = GetMp3TagFromFile(orderItem.Mp3File.FileName);
            }
            SongQueue.Add(orderItem);
        }
		// Refreshes the on-screen queue once per call, after all items are added.
		QueuePanelScript.Instance().PopulateQueuePanel();
	}
	#endregion
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the jukebox through the example's scenes and drives it as a user would.
/// </summary>
public static class Jukebox
{
    public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ClassicSoft", "SimpleJukeBox");

    public static string Ini(string p_music, string p_more = "")
    {
        return "[General]\nMP3Path=" + p_music + "\nMinSongLength=00:00:01\n" + p_more;
    }

    /// <summary>
    /// Clears the data folder, writes the given files there and starts at scene 0.
    /// </summary>
    public static void Boot(string p_ini, params (string Name, string Text)[] p_files)
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.RunFrame(0.03f);
        ResetStatics();
        Console.SetError(s_errors = new StringWriter());
        Directory.CreateDirectory(DataFolder);
        foreach (string file in Directory.GetFiles(DataFolder))
        {
            File.Delete(file);
        }
        File.WriteAllText(Path.Combine(DataFolder, "SimpleJukeBox.ini"), p_ini);
        foreach ((string name, string text) in p_files)
        {
            File.WriteAllText(Path.Combine(DataFolder, name), text);
        }
    }

    public static void Start(string p_ini, params (string Name, string Text)[] p_files)
    {
        Boot(p_ini, p_files);
        RunUntilMainScreen();
    }

    /// <summary>
    /// A new start of the program, keeping the data folder.
    /// </summary>
    public static void Restart()
    {
        SceneManager.LoadScene(0);
        EngineHost.RunFrame(0.03f);
        ResetStatics();
        RunUntilMainScreen();
    }

    private static void RunUntilMainScreen()
    {
        Assert.True(FramesUntil(() => Screen().Any(line => line.EndsWith("albums found.")), 300), string.Join("\n", Screen()));
        Frames(5);
    }

    private static StringWriter s_errors = new StringWriter();

    /// <summary>
    /// What the engine logged since the start, such as the exceptions it caught.
    /// </summary>
    public static string Errors()
    {
        return s_errors.ToString();
    }

    private static Dictionary<FieldInfo, object> s_initialValues;

    /// <summary>
    /// A fresh process would start with these; the tests share one process. Values and strings go
    /// back to what they were at the first start, collections are emptied, objects dropped.
    /// </summary>
    private static void ResetStatics()
    {
        EngineHost.QuitCalled = false;
        bool first = s_initialValues == null;
        s_initialValues = s_initialValues ?? new Dictionary<FieldInfo, object>();
        foreach (Type type in typeof(ApplicationSettings).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(null);
                if (field.IsLiteral || field.IsInitOnly)
                {
                    continue;
                }
                else if (field.FieldType.IsValueType || field.FieldType == typeof(string))
                {
                    if (first)
                    {
                        s_initialValues[field] = value;
                    }
                    field.SetValue(null, s_initialValues[field]);
                }
                else if (value is System.Collections.IList list)
                {
                    list.Clear();
                }
                else if (value is System.Collections.IDictionary dictionary)
                {
                    dictionary.Clear();
                }
                else if (value is JukeBoxStats stats)
                {
                    stats.Clear();
                }
                else
                {
                    field.SetValue(null, null);
                }
            }
        }
    }

    public static void Frames(int p_count)
    {
        for (int i = 0; i < p_count; i++)
        {
            EngineHost.RunFrame(1f / 30f);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds, at most p_frames fast frames, then real time up to
    /// ten seconds for songs to move on.
    /// </summary>
    public static bool FramesUntil(Func<bool> p_condition, int p_frames = 0)
    {
        for (int i = 0; i < p_frames; i++)
        {
            if (p_condition())
            {
                return true;
            }
            EngineHost.RunFrame(1f / 30f);
        }
        for (int i = 0; i < 300 && !p_condition(); i++)
        {
            Program.RunCommand("wait 0.03");
        }
        return p_condition();
    }

    /// <summary>
    /// Presses keys (KeyCode names) one after another, letting the screen settle after each.
    /// </summary>
    public static void Press(params string[] p_keys)
    {
        foreach (string key in p_keys)
        {
            Program.RunCommand(key);
            Frames(40);
        }
    }

    public static void Click(string p_text)
    {
        Program.RunCommand("click " + p_text);
        Frames(40);
    }

    public static List<string> Screen()
    {
        return Program.ScreenLines();
    }

    public static string Text(string p_name)
    {
        return File.ReadAllText(Path.Combine(DataFolder, p_name));
    }

    /// <summary>
    /// The album numbers a user sees: at each panel position, the panel drawn last; optionally only
    /// those not dimmed.
    /// </summary>
    public static List<int> ShownAlbums(bool p_undimmedOnly = false)
    {
        Transform content = AlbumListPanelScript.Instance().AlbumListContentPanel;
        Dictionary<string, string> top = new Dictionary<string, string>();
        for (int i = 0; i < content.childCount; i++)
        {
            Transform panel = content.GetChild(i);
            AlbumPanelScript script = panel.GetComponent<AlbumPanelScript>();
            top[Math.Round(panel.localPosition.x) + "," + Math.Round(panel.localPosition.y)] = p_undimmedOnly && script.DimPanel != panel.GetChild(0) ? string.Empty : script.AlbumNumberLabel.text;
        }
        return top.Values.Where(number => number != string.Empty).Select(int.Parse).OrderBy(number => number).ToList();
    }

    public static string NewMusicFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "jukebox-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Silent MPEG-1 layer III frames (32 kbit/s, 32 kHz, mono, 36 ms each) tagged with TagLib.
    /// </summary>
    public static string Mp3(string p_folder, string p_title, string p_album, double p_seconds = 2, string p_artist = "Artist", string p_genre = "Genre", byte[] p_picture = null)
    {
        Directory.CreateDirectory(p_folder);
        string path = Path.Combine(p_folder, p_title + ".mp3");
        byte[] frame = new byte[144];
        frame[0] = 0xFF;
        frame[1] = 0xFB;
        frame[2] = 0x18;
        frame[3] = 0xC0;
        using (FileStream stream = File.Create(path))
        {
            for (int i = 0; i < Math.Max(1, (int)(p_seconds / 0.036)); i++)
            {
                stream.Write(frame, 0, frame.Length);
            }
        }
        using (TagLib.File tags = TagLib.File.Create(path))
        {
            tags.Tag.Title = p_title;
            tags.Tag.Album = p_album;
            tags.Tag.AlbumArtists = new[] { p_artist };
            tags.Tag.Genres = new[] { p_genre };
            tags.Tag.Year = 1999;
            if (p_picture != null)
            {
                tags.Tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(new TagLib.ByteVector(p_picture)) };
            }
            tags.Save();
        }
        return path;
    }
}

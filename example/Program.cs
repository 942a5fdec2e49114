// The program's start: does the host's part that Unity would do. It builds the scenes, runs about 30
// frames a second with the real elapsed time, and takes one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The clock starts when the class is first used and s_lastFrame starts at zero, so the first
    /// Frame gets the time since then as its delta.
    /// </summary>
    private static readonly Stopwatch s_clock = Stopwatch.StartNew();
    private static double s_lastFrame;

    public static void Main()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the main loop keeps running
        // frames while it waits. At the end of input the thread queues "quit", so piped input
        // stops the program when it runs out.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        });
        // A background thread that is still blocked in ReadLine does not keep the process alive
        // once Main returns.
        reader.IsBackground = true;
        reader.Start();

        Scenes.Register();
        // This only marks scene 0 as pending, so the startup scene is built at the end of the
        // first Frame.
        SceneManager.LoadScene(0);
        while (!EngineHost.QuitCalled)
        {
            // Each pass takes at most one command and prints the screen after it. With no command
            // waiting, one frame runs and then the loop sleeps about 33 ms.
            if (commands.TryTake(out string command))
            {
                RunCommand(command);
                Console.WriteLine(string.Join(Environment.NewLine, ScreenLines()));
                Console.WriteLine("--");
            }
            else
            {
                Frame();
                Thread.Sleep(33);
            }
        }
    }

    public static void Frame()
    {
        // The delta is the real time since the last frame, so time spent inside a command also
        // counts. For example, a frame 0.05 s after the last one passes 0.05.
        double now = s_clock.Elapsed.TotalSeconds;
        EngineHost.RunFrame((float)(now - s_lastFrame));
        s_lastFrame = now;
    }

    /// <summary>
    /// A KeyCode name presses and releases that key over two frames; "click TEXT", "wait S", "show"
    /// and "quit" do as they say.
    /// </summary>
    public static void RunCommand(string p_command)
    {
        string command = p_command.Trim();
        if (command == "quit")
        {
            Application.Quit();
        }
        else if (command.StartsWith("wait "))
        {
            Stopwatch waited = Stopwatch.StartNew();
            // The seconds are parsed with the invariant culture on every pass, so "wait 1.5" means
            // one and a half seconds on every locale. The loop also ends early once the quit flag
            // is set.
            while (waited.Elapsed.TotalSeconds < double.Parse(command.Substring(5), System.Globalization.CultureInfo.InvariantCulture) && !EngineHost.QuitCalled)
            {
                Frame();
                Thread.Sleep(33);
            }
        }
        else if (command.StartsWith("click "))
        {
            Button button = FindButton(Scenes.Canvas, command.Substring(6));
            try
            {
                // A click that matches no button does nothing, but a frame still runs. An
                // exception from a click handler is logged to standard error and the program goes
                // on.
                button?.onClick.Invoke();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex);
            }
            Frame();
        }
        else if (Enum.TryParse(command, out KeyCode key))
        {
            // SetKey only queues the press, and the next Frame turns it into GetKeyDown. The
            // release queued after it becomes GetKeyUp one frame later, so scripts see a normal
            // press and release. Enum.TryParse is case-sensitive and also takes numbers, so "97"
            // presses A.
            EngineHost.SetKey(key, true);
            Frame();
            EngineHost.SetKey(key, false);
            Frame();
        }
        else if (command != "show")
        {
            Console.WriteLine("Unknown command: " + command);
        }
    }

    /// <summary>
    /// Every active Text with text in hierarchy order, and what each shown sprite came from.
    /// </summary>
    public static List<string> ScreenLines()
    {
        List<string> lines = new List<string>();
        AddLines(Scenes.Canvas, lines);
        return lines;
    }

    private static void AddLines(GameObject p_object, List<string> p_lines)
    {
        // An inactive or destroyed object hides its whole subtree. Checking activeSelf at each
        // level is enough, because the recursion never goes below an inactive parent.
        if (!p_object || !p_object.activeSelf)
        {
            return;
        }
        Text text = p_object.GetComponent<Text>();
        if (text != null && text.text != string.Empty)
        {
            p_lines.Add(text.text);
        }
        Image image = p_object.GetComponent<Image>();
        if (image != null && image.sprite)
        {
            // A sprite with no name is shown by the byte count of its texture data.
            p_lines.Add(image.sprite.name != string.Empty ? "[image " + image.sprite.name + "]" : "[image " + image.sprite.texture.GetRawTextureData().Length + " bytes]");
        }
        for (int i = 0; i < p_object.transform.childCount; i++)
        {
            AddLines(p_object.transform.GetChild(i).gameObject, p_lines);
        }
    }

    private static Button FindButton(GameObject p_object, string p_text)
    {
        if (!p_object || !p_object.activeSelf)
        {
            return null;
        }
        Button button = p_object.GetComponent<Button>();
        // The button's own name or any Text beneath it can match. HasText also searches inactive
        // children. The search is depth-first, so the first match in hierarchy order wins.
        if (button != null && (p_object.name == p_text || HasText(p_object, p_text)))
        {
            return button;
        }
        for (int i = 0; i < p_object.transform.childCount; i++)
        {
            button = FindButton(p_object.transform.GetChild(i).gameObject, p_text);
            if (button != null)
            {
                return button;
            }
        }
        return null;
    }

    private static bool HasText(GameObject p_object, string p_text)
    {
        Text text = p_object.GetComponent<Text>();
        if (text != null && text.text == p_text)
        {
            return true;
        }
        for (int i = 0; i < p_object.transform.childCount; i++)
        {
            if (HasText(p_object.transform.GetChild(i).gameObject, p_text))
            {
                return true;
            }
        }
        return false;
    }
}

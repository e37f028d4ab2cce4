/*
 * Runs the game from standard input. Optional arguments pick the platform and the resources
 * folder. Then it registers the scenes, loads "Boot", runs one frame and prints the screen. Each
 * non-empty input line is split into words and run as one command, followed by one frame and a new
 * print of the screen. A command that fails with a format, index or argument error prints "? " and
 * its message, and skips that frame. If input ends before the game quits, Quit is called and one
 * more frame runs so the quit is handled.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the boot scene, then reads one command a line from standard input, runs it and
/// a frame, and prints the screen. The first argument, if any, names the platform (e.g. Android); a
/// second one, a folder to load the resources from.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The parse ignores case, so "android" selects RuntimePlatform.Android.
        if (args.Length > 0) Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[0], true);
        if (args.Length > 1) Resources.root = args[1];
        // The scenes must be registered before LoadScene, because registering is what gives the
        // engine a builder for "Boot" and "GameScene".
        Scenes.Register();
        Engine.LoadScene("Boot");
        Engine.Frame();
        Console.Write(Engine.ScreenText());
        string line;
        // The loop stops when the game has quit or when input ends (ReadLine gives null).
        while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so "click   Yes" gives the two words "click" and "Yes",
            // and a blank line gives none.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                run(words);
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                // These three kinds of error cover every bad command: a missing word raises
                // IndexOutOfRangeException, a word that is not a number raises FormatException,
                // and an unknown name or command raises ArgumentException. The continue means a
                // rejected command does not advance the game by a frame.
                Console.WriteLine("? " + ex.Message);
                continue;
            }
            Engine.Frame();
            Console.Write(Engine.ScreenText());
        }
        if (!Engine.hasQuit)
        {
            // Quit only asks to quit; the extra frame lets the game react to the request before
            // Main returns.
            Application.Quit();
            Engine.Frame();
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under every locale.
    /// </summary>
    static float number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Commands look objects up by name here; a missing name is turned into an ArgumentException,
    /// which Main reports as "? nothing named ...".
    /// </summary>
    static GameObject find(string name)
    {
        GameObject go = Engine.Find(name);
        if (go == null) throw new ArgumentException("nothing named " + name + " is on screen");
        return go;
    }

    static void run(string[] words)
    {
        switch (words[0])
        {
            case "click":
                // A position is passed only when both X and Y are given (more than three words).
                // "click Exit 1000 210" clicks at (1000, 210), while "click Exit 1000" ignores the
                // lone coordinate and clicks with no position.
                Engine.Click(find(words[1]), words.Length > 3 ? new Vector2(number(words[2]), number(words[3])) : (Vector2?)null);
                break;
            case "hover":
                Engine.Enter(find(words[1]));
                break;
            case "leave":
                Engine.Exit(find(words[1]));
                break;
            case "press":
                Input.Press(words[1]);
                break;
            case "hold":
                // The button stays held while the game is waited forward by the given seconds, and
                // is released before the frame that Main runs next.
                Input.Hold(words[1], true);
                Engine.Wait(number(words[2]));
                Input.Hold(words[1], false);
                break;
            case "scroll":
                Input.Scroll(number(words[1]));
                break;
            case "swipe":
                // A swipe starts at the screen centre. A first frame sees the Began touch, and
                // Main's frame sees the Ended touch. On 1920x1080, "swipe -300 0" goes from (960,
                // 540) to (660, 540).
                Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Input.SetTouch(TouchPhase.Began, start);
                Engine.Frame();
                Input.SetTouch(TouchPhase.Ended, new Vector2(start.x + number(words[1]), start.y + number(words[2])));
                break;
            case "drag":
                // This sets the slider value directly instead of simulating a pointer drag.
                find(words[1]).GetComponent<Slider>().value = number(words[2]);
                break;
            case "resize":
                // The number is parsed as a float and then truncated, so "1280.7" gives a width of
                // 1280.
                Screen.width = (int)number(words[1]);
                Screen.height = (int)number(words[2]);
                break;
            case "wait":
                Engine.Wait(number(words[1]));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                // Any unknown first word ends up here, and the usage list becomes the "? "
                // message.
                throw new ArgumentException("commands: click NAME [X Y], hover NAME, leave NAME, press BUTTON, hold BUTTON SECONDS, scroll DELTA, swipe DX DY, drag SLIDER VALUE, resize WIDTH HEIGHT, wait SECONDS, quit");
        }
    }
}

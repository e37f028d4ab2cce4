/*
 * Base class for game tests. Each test gets a reset engine, its own temporary data folder and a
 * Settings singleton that rereads from that folder. The test then drives the real scenes with
 * clicks, key presses and game-time waits. click and press each run one frame, so handlers take
 * effect before the test reads the screen or the dialogue box.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does, on the scenes it builds, in game time, as the editor does.
/// </summary>
public abstract class Play : IDisposable
{
    static readonly string resources = Resources.root;
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Engine.Reset();
        // With isEditor set, the options exit button only saves settings and does not kill the
        // test process.
        Application.isEditor = true;
        // A desktop platform, so the options panel hides save and load and shows the screen-mode
        // control.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.persistentDataPath = data;
        Resources.root = resources;
        forgetSettings();
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    /// <summary>The next Settings.instance() reads the saved file again, as a new start does.</summary>
    protected static void forgetSettings()
    {
        // Clears the private static cache, so Settings loads again from this test's data path.
        typeof(Settings).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    protected static void boot()
    {
        Engine.LoadScene("Boot");
        // LoadScene only runs Awake and OnEnable, so this frame is what runs Start.
        Engine.Frame();
    }

    protected static GameObject find(string name)
    {
        GameObject go = Engine.Find(name);
        Assert.True(go != null, name + " is not on screen:\n" + screen);
        return go;
    }

    protected static void click(string name)
    {
        Engine.Click(find(name));
        Engine.Frame();
    }

    protected static void press(string button)
    {
        Input.Press(button);
        Engine.Frame();
    }

    protected static void wait(float seconds) { Engine.Wait(seconds); }

    protected static string screen { get { return Engine.ScreenText(); } }

    protected static string text { get { return DialogueManager.instance.textBox.text; } }

    protected static DialogueManager dialogue { get { return DialogueManager.instance; } }

    protected static void newGame()
    {
        boot();
        click("NewGame");
        wait(5);
    }

    /// <summary>Clicks on through the story until the line is shown whole.</summary>
    protected static void readUntil(string line)
    {
        // This gives up after 60 clicks. The line also counts only once the background transition
        // has stopped.
        for (int i = 0; i < 60 && !(text == line && !dialogue.isBGPlaying); i++)
        {
            click("ClickArea");
            wait(3.2f);
        }
        Assert.Equal(line, text);
    }
}

/*
 * Covers the options panel during play and before it: the volume and typing-speed sliders, screen
 * mode, language, the main-menu yes/no modal, settings saved on quit, phone-only save and load,
 * and re-layout after a resize. Before play the options are reached through the menu's Settings
 * button; during play they are reached through PrefsButton or the Cancel key.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : Play
{
    /// <summary>
    /// Sets the slider value directly and steps one frame, so that whatever reacts to the change
    /// has run before the caller asserts.
    /// </summary>
    static void drag(string slider, float value)
    {
        find(slider).GetComponent<Slider>().value = value;
        Engine.Frame();
    }

    [Fact]
    public void SlidersSetTheVolumesAndTheTypingSpeed()
    {
        newGame();
        // Cancel during play opens the options and blocks story input until Cancel is pressed
        // again.
        press("Cancel");
        Assert.False(dialogue.isActionAllowed);
        Assert.Contains("MusicSlider = 1", screen);
        drag("MusicSlider", 0.3f);
        drag("SfxSlider", 0.2f);
        drag("TextSlider", 1f);
        // Music volume goes both into Settings.vBGM and onto the music source. The effects volume
        // is checked only on its source.
        Assert.Equal(0.3f, Settings.instance().vBGM);
        Assert.Equal(0.3f, SoundManager.instance.musicSource.volume);
        Assert.Equal(0.2f, SoundManager.instance.sfxSource.volume);
        press("Cancel");
        Assert.Null(Engine.Find("OptionsBack"));
        Assert.True(dialogue.isActionAllowed);
        click("ClickArea");
        wait(0.3f);
        Assert.Equal("Пора вставать.", text);
    }

    [Fact]
    public void TheScreenButtonSwitchesTheModeAndItsLabel()
    {
        boot();
        click("Settings");
        Assert.Contains("ScreenButton: ОКОННЫЙ", screen);
        click("ScreenButton");
        Assert.False(Screen.fullScreen);
        Assert.Contains("ScreenButton: ПОЛНОЭКРАННЫЙ", screen);
        click("ScreenButton");
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void LanguageSwitchesEveryLabelBeforePlayAndGivesWayToMainMenuDuringPlay()
    {
        boot();
        click("Settings");
        click("EN");
        Assert.Contains("MusicText: Music", screen);
        Assert.Contains("OptionsBack: BACK", screen);
        Assert.Contains("MainMenu/NewGame: NEW GAME", screen);
        click("RU");
        Assert.Contains("MainMenu/NewGame: НОВАЯ ИГРА", screen);
        // Before play the options offer language buttons and no main-menu button. During play this
        // is reversed, with EN absent and MainMenuButton present.
        Assert.Null(Engine.Find("MainMenuButton"));
        click("OptionsBack");
        // The waits give the closing options and the new game's start time to finish before the
        // next click.
        wait(2f);
        click("NewGame");
        wait(5f);
        click("PrefsButton");
        Assert.Null(Engine.Find("EN"));
        Assert.Contains("MainMenuButton: ГЛАВНОЕ МЕНЮ", screen);
    }

    [Fact]
    public void MainMenuAsksAndNoLeavesTheGameAsItWas()
    {
        newGame();
        SoundManager sound = SoundManager.instance;
        OptionsManager options = OptionsManager.instance;
        // As when the options woke before the modal panel.
        options.modalPanel = null;
        click("PrefsButton");
        click("MainMenuButton");
        Assert.Contains("ModalWindow/Question: Вернуться в главное меню?", screen);
        click("No");
        Assert.Null(Engine.Find("ModalWindow"));
        Assert.True(dialogue.isGameStarted);
        Assert.Equal("Утро. Солнце светит в окно.", text);
        click("MainMenuButton");
        click("Yes");
        Assert.False(dialogue.isGameStarted);
        Assert.Contains("MainMenu/NewGame: НОВАЯ ИГРА", screen);
        Assert.Null(Engine.Find("OptionsBack"));
        // Returning to the menu keeps the same SoundManager and OptionsManager objects.
        Assert.Same(sound, SoundManager.instance);
        Assert.Same(options, OptionsManager.instance);
        Assert.True(sound != null && options != null);
    }

    [Fact]
    public void SettingsAreSavedOnQuitAndReadAtTheNextStart()
    {
        boot();
        click("Settings");
        drag("MusicSlider", 0.4f);
        drag("TextSlider", 0.8f);
        click("EN");
        click("OptionsBack");
        wait(2f);
        Engine.Click(find("Exit"));
        Engine.Frame();
        Assert.True(Engine.hasQuit);
        // After forgetSettings, the values below must come back from what was written on exit.
        // Engine.Reset followed by boot then shows the saved language at the next start.
        forgetSettings();
        Assert.Equal(0.4f, Settings.instance().vBGM);
        Assert.Equal(0.8f, Settings.instance().textSpeed);
        Engine.Reset();
        boot();
        Assert.Contains("MainMenu/NewGame: NEW GAME", screen);
    }

    [Fact]
    public void OptionsCreditsShowTheCreditsAndOptionsExitSavesTheSettings()
    {
        boot();
        click("Settings");
        click("OptionsCredits");
        Assert.Contains("CreditsPanel/CreditsText", screen);
        click("CreditsClose");
        click("OptionsExit");
        // OptionsExit writes settings.dat into the test data folder.
        Assert.True(File.Exists(Path.Combine(data, "settings.dat")));
    }

    [Fact]
    public void PhonesGetSaveAndLoadInTheOptionsDuringPlay()
    {
        Application.platform = RuntimePlatform.Android;
        boot();
        click("Settings");
        // On Android, the options opened from the menu lack save and the screen-mode button. Save
        // and load appear once a game is running.
        Assert.Null(Engine.Find("OptionsSave"));
        Assert.Null(Engine.Find("ScreenButton"));
        click("OptionsBack");
        wait(2f);
        click("NewGame");
        wait(5f);
        click("PrefsButton");
        Assert.Contains("OptionsSave: СОХР", screen);
        click("OptionsSave");
        Assert.NotNull(Engine.Find("SaveWindow"));
        click("WindowBack");
        click("PrefsButton");
        click("OptionsLoad");
        Assert.NotNull(Engine.Find("LoadWindow"));
    }

    [Fact]
    public void AResizedWindowLaysOutEveryCanvasAgain()
    {
        boot();
        wait(0.1f);
        // At 2560 wide the layout turns wide: height controls width, and the scalers match height
        // (1).
        Screen.width = 2560;
        wait(0.35f);
        Assert.Equal(AspectRatioFitter.AspectMode.HeightControlsWidth, dialogue.GetComponent<AspectRatioFitter>().aspectMode);
        Assert.Equal(1f, OptionsManager.instance.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(1f, GalleryCanvas.instance.GetComponent<CanvasScaler>().matchWidthOrHeight);
        // At 1280x1024, narrower than 16:9, width controls height and the match is 0. multyH =
        // 1280 / (1024 × 1.777777) ≈ 0.703.
        Screen.width = 1280;
        Screen.height = 1024;
        wait(0.35f);
        Assert.Equal(AspectRatioFitter.AspectMode.WidthControlsHeight, GalleryCanvas.instance.GetComponent<AspectRatioFitter>().aspectMode);
        Assert.Equal(0f, dialogue.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(1280f / (1024f * 1.777777f), dialogue.multyH, 3);
    }
}

/*
 * Checks start-up: boot creates the dialogue manager and shows the main menu in the saved language
 * with its title track playing, and Text/Text1 parses into its characters and first line.
 */
using UnityEngine;
using Xunit;

public class LaunchTests : Play
{
    [Fact]
    public void BootLoadsTheGameSceneWithTheMenuInTheSavedLanguageAndItsMusic()
    {
        boot();
        Assert.NotNull(DialogueManager.instance);
        Assert.Contains("MainMenu/NewGame: НОВАЯ ИГРА", screen);
        Assert.Contains("MainMenu/Exit: ВЫХОД", screen);
        Assert.Equal("SailAwaycut", SoundManager.instance.musicSource.clip.name);
        Assert.True(SoundManager.instance.musicSource.isPlaying);
    }

    [Fact]
    public void AScriptIsParsedAndItsFirstLineShown()
    {
        boot();
        // The command table is set up before parseFile. isActionAllowed is set by hand so that
        // processLine can run without going through New Game.
        Commands.initializeRus();
        dialogue.parseFile("Text/Text1");
        Assert.Equal(new[] { "Я", "Мама", "Юля", "Дед" }, dialogue.characters.Keys);
        dialogue.isActionAllowed = true;
        dialogue.processLine(true);
        wait(4);
        Assert.Equal("Утро. Солнце светит в окно.", text);
    }
}

/*
 * Exercises the save slots. It checks that a load restores the scene and keeps the character
 * order, that a fresh start loads a save in the save's language, that delete asks first, and that
 * an empty slot does nothing. saveTo opens the save window, picks a slot and closes it, and checks
 * that story input is blocked while the window is open.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests : Play
{
    static void saveTo(string slot)
    {
        click("SaveButton");
        Assert.False(dialogue.isActionAllowed);
        click(slot);
        click("WindowBack");
        Assert.True(dialogue.isActionAllowed);
    }

    [Fact]
    public void LoadingASaveBringsBackItsLineCharactersBackgroundCgAndMusic()
    {
        newGame();
        readUntil("Мы вышли на улицу вместе.");
        click("SaveButton");
        click("Slot1");
        // A filled slot shows the text of the line it was saved on.
        Assert.Equal("Мы вышли на улицу вместе.", find("Slot1").GetComponent<TMPro.TextMeshProUGUI>().text);
        click("WindowBack");
        readUntil("Доброе утро, внук.");
        click("LoadButton");
        click("Slot1");
        wait(4f);
        Assert.Equal("Мы вышли на улицу вместе.", text);
        Assert.Contains("Background/Room(Clone) [Room]", screen);
        Assert.Contains("CGPanelB [Chibi_Bolshaya_Medveditsa_1]", screen);
        Assert.Contains("Characters/Юля/Holder/ImageB [грусть]", screen);
        // Characters that came on after the save, such as Дед, are gone once the save loads.
        Assert.DoesNotContain("Characters/Дед", screen);
        Assert.Equal("Morning", SoundManager.instance.musicSource.clip.name);
        click("ClickArea");
        readUntil("Юля убежала вперёд.");
    }

    [Fact]
    public void ALoadDuringPlayKeepsTheSavedOrderOfTheCharacters()
    {
        newGame();
        readUntil("Уже иду!");
        saveTo("Slot1");
        readUntil("Не спи, а то опоздаем!");
        click("LoadButton");
        click("Slot1");
        wait(3f);
        Assert.Equal("Уже иду!", text);
        // The (?s) flag lets .* cross newlines in the screen dump, so the pattern checks the order
        // in which the characters appear.
        Assert.Matches("(?s)Characters/Я/.*Characters/Мама/", screen);
        readUntil("Не спи, а то опоздаем!");
        Assert.Matches("(?s)Characters/Я/.*Characters/Мама/.*Characters/Юля/", screen);
    }

    [Fact]
    public void TheMainMenuOfANewStartLoadsASaveInItsLanguage()
    {
        Settings.instance().currentLanguage = Settings.lang.en;
        newGame();
        readUntil("Hi! I came to pick you up.");
        saveTo("Slot2");
        Engine.Reset();
        // After Reset and forgetSettings the menu boots with its Russian labels, so the load
        // itself has to bring English back from the save.
        forgetSettings();
        boot();
        Assert.Contains("MainMenu/LoadGame: ЗАГРУЗИТЬ", screen);
        click("LoadGame");
        click("Slot2");
        wait(4f);
        Assert.Equal(Settings.lang.en, Settings.instance().currentLanguage);
        Assert.Equal("Hi! I came to pick you up.", text);
        Assert.Equal("Julia", dialogue.nameBox.text);
        Assert.Equal("BACK", dialogue.backButton.text);
        Assert.False(dialogue.mainMenuPanel.activeSelf);
        Assert.Null(Engine.Find("LoadWindow"));
        Assert.True(dialogue.isGameStarted && dialogue.isActionAllowed);
    }

    [Fact]
    public void DeleteRemovesTheSaveOnlyAfterYes()
    {
        newGame();
        saveTo("Slot1");
        string file = Path.Combine(data, "Slot1.save");
        click("LoadButton");
        click("Delete1");
        Assert.Contains("ModalWindow/Question: Удалить файл?", screen);
        // No closes the modal and keeps the file. Only Yes deletes Slot1.save, after which the
        // slot shows ---.
        click("No");
        Assert.Null(Engine.Find("ModalWindow"));
        Assert.True(File.Exists(file));
        click("Delete1");
        click("Yes");
        Assert.False(File.Exists(file));
        Assert.Contains("LoadWindow/Slot1: ---", screen);
    }

    [Fact]
    public void AnEmptySlotLoadsNothing()
    {
        boot();
        click("LoadGame");
        // Clicking an empty slot starts no game and leaves both the menu and the load window open.
        click("Slot3");
        Assert.False(dialogue.isGameStarted);
        Assert.True(dialogue.mainMenuPanel.activeSelf);
        Assert.NotNull(Engine.Find("LoadWindow"));
    }
}

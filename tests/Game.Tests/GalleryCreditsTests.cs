/*
 * Drives the game through the shared Play helpers and checks the screen dump for four things: the
 * gallery viewer, the credits opened from the menu, the credits opened from inside the story, and
 * the final panel after the last line. Each test starts the game itself with boot or newGame, then
 * asserts on panel paths and their labels.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GalleryCreditsTests : Play
{
    [Fact]
    public void TheGalleryShowsACgFullScreenAndCloses()
    {
        boot();
        click("Gallery");
        Assert.Contains("GalleryPanel/GalleryTitle: ГАЛЕРЕЯ", screen);
        Assert.Contains("GalleryPanel/GalleryBack: НАЗАД", screen);
        click("Thumb_Room");
        Assert.Contains("GalleryPanel/FullscreenCG [Room]", screen);
        click("FullscreenCG");
        Assert.Null(Engine.Find("FullscreenCG"));
        click("GalleryBack");
        Assert.Null(Engine.Find("GalleryPanel"));
    }

    [Fact]
    public void MenuCreditsCloseBackToTheMenu()
    {
        boot();
        click("Credits");
        Assert.Contains("CreditsPanel/CreditsText", screen);
        click("CreditsClose");
        Assert.Null(Engine.Find("CreditsPanel"));
        Assert.NotNull(Engine.Find("NewGame"));
    }

    [Fact]
    public void InGameCreditsAtTheirLineHoldTheStoryUntilClosed()
    {
        string root = Path.Combine(data, "Resources");
        Directory.CreateDirectory(Path.Combine(root, "Text"));
        File.WriteAllLines(Path.Combine(root, "Text", "Text1.txt"), Enumerable.Range(0, 3350).Select(i => "Строка " + i));
        Resources.root = root;
        newGame();
        TestCanvas.instance.jumpToLine(3341);
        wait(1f);
        Assert.Equal("Строка 3341", text);
        Assert.Null(Engine.Find("IngameCredits"));
        press("Next");
        Assert.NotNull(Engine.Find("IngameCredits"));
        Assert.True(dialogue.isCreditsRolling);
        wait(1f);
        press("Next");
        Assert.Equal(3342, dialogue.nextLine);
        click("IngameClose");
        Assert.False(dialogue.isCreditsRolling);
        press("Next");
        wait(1f);
        Assert.Equal("Строка 3343", text);
    }

    [Fact]
    public void PastTheLastLineTheFinalScreenLeadsBackToTheMainMenu()
    {
        newGame();
        // Reading to the last scripted line and clicking once more goes past the end of the script
        // to the final panel.
        readUntil("Так начался этот день.");
        click("ClickArea");
        Assert.Contains("FinalPanel/FinalText", screen);
        click("FinalButton");
        Assert.False(dialogue.isGameStarted);
        Assert.Contains("MainMenu/NewGame: НОВАЯ ИГРА", screen);
        Assert.Null(Engine.Find("FinalPanel"));
    }
}

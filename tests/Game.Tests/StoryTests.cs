/*
 * Follows the opening of the story through the UI: starting a new game, English names, and typing
 * with the Next, Skip, Auto and Hide controls. It also covers the script commands for sprites,
 * shakes, zoom, CGs, background and music, stepping back, a debug jump, and the parsed form of the
 * script.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : Play
{
    static Transform holderOf(string name)
    {
        // Finds the character by name, then its scene object. Child 0 is the Holder, whose
        // localScale the zoom commands change.
        return dialogue.charactersOnScene[dialogue.characters[name]].transform.GetChild(0);
    }

    [Fact]
    public void NewGameBlacksTheScreenThenStartsTheStoryAndHidesTheMenu()
    {
        boot();
        click("NewGame");
        // The first NewGame click shows the black screen. A second click does not start anything
        // early, and the game counts as started only after about a second.
        Assert.True(find("BlackScreen").activeInHierarchy);
        click("NewGame");
        Assert.False(dialogue.isGameStarted);
        wait(1f);
        Assert.True(dialogue.isGameStarted);
        // The menu turns transparent at once but is deactivated only after a further 3.6 s. The
        // first line is fully shown 1.5 s after that.
        Assert.Equal(0f, dialogue.mainMenuPanel.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("НАЗАД", dialogue.backButton.text);
        Assert.Equal("АВТО", dialogue.autoButton.text);
        wait(3.6f);
        Assert.False(dialogue.mainMenuPanel.activeSelf);
        wait(1.5f);
        Assert.Equal("Утро. Солнце светит в окно.", text);
        Assert.Contains("Background/Room(Clone) [Room]", screen);
    }

    [Fact]
    public void TheEnglishStoryShowsEnglishNamesAndLabels()
    {
        Settings.instance().currentLanguage = Settings.lang.en;
        newGame();
        Assert.Equal("PREFS", dialogue.settingsButton.text);
        readUntil("Time to get up.");
        Assert.Equal("Andrew", dialogue.nameBox.text);
        readUntil("Andrew, breakfast is ready!");
        Assert.Equal("Mom", dialogue.nameBox.text);
        readUntil("Hi! I came to pick you up.");
        Assert.Equal("Julia", dialogue.nameBox.text);
        readUntil("Good morning, grandson.");
        Assert.Equal("Nicolas", dialogue.nameBox.text);
    }

    [Fact]
    public void TextTypesAtTheSetSpeedAndClicksNextSkipAutoAndHideMoveOn()
    {
        newGame();
        click("ClickArea");
        wait(0.2f);
        // After 0.2 s fewer than 7 characters are typed. A click then completes the line instead
        // of moving on.
        Assert.Equal("Пора", text.Substring(0, 4));
        Assert.True(text.Length < 7);
        click("ClickArea");
        Assert.Equal("Пора вставать.", text);
        Assert.Equal("Андрей", dialogue.nameBox.text);
        press("Next");
        Assert.Equal("Мама", dialogue.nameBox.text);
        press("Next");
        press("Next");
        // After these presses only the first letter of the following line has been typed.
        Assert.Equal("У", text);
        Settings.instance().textSpeed = 1f;
        click("AutoButton");
        Assert.Equal("СТОП", dialogue.autoButton.text);
        // With text speed 1 and auto on, lines move on by themselves within about 1.9 s and then
        // 1.2 s. After STOP nothing moves for 3 s.
        wait(1.9f);
        Assert.Equal("Уже иду!", text);
        wait(1.2f);
        Assert.Equal("Привет! Я зашла за тобой.", text);
        click("AutoButton");
        Assert.Equal("АВТО", dialogue.autoButton.text);
        wait(3f);
        Assert.Equal("Привет! Я зашла за тобой.", text);
        // Holding Skip for 0.1 s lands on the next full line.
        Input.Hold("Skip", true);
        wait(0.1f);
        Input.Hold("Skip", false);
        Assert.Equal("Не спи, а то опоздаем!", text);
        press("Hide");
        Assert.False(dialogue.outputPanel.activeSelf);
        press("Hide");
        Assert.True(dialogue.outputPanel.activeSelf);
    }

    [Fact]
    public void ScriptCommandsChangeTheSceneAndTheCharacters()
    {
        newGame();
        Assert.Equal("Morning", SoundManager.instance.musicSource.clip.name);
        readUntil("Привет! Я зашла за тобой.");
        Assert.Equal(new[] { "Я", "Мама", "Юля" }, Enumerable.Range(0, 3).Select(i => dialogue.characterPanel.transform.GetChild(i).name));
        Assert.Contains("Characters/Юля/Holder/ImageB [улыбка]", screen);
        Animator animator = dialogue.charactersOnScene[dialogue.characters["Юля"]].GetComponent<Animator>();
        readUntil("Не спи, а то опоздаем!");
        Assert.True(animator.GetBool(Animator.StringToHash("ShakeHorizontally")));
        readUntil("Ты забыл, что обещал?");
        // The zoom sets Юля's Holder to scale 1.5. It returns to 1 about 1.1 s after the later
        // line.
        Assert.Equal(1.5f, holderOf("Юля").localScale.x);
        Assert.Contains("Characters/Юля/Holder/ImageB [грусть]", screen);
        click("ClickArea");
        Assert.True(dialogue.charactersOnScene[dialogue.characters["Я"]].GetComponent<Animator>().GetBool(Animator.StringToHash("ShakeVertically")));
        click("ClickArea");
        click("ClickArea");
        Assert.Equal("Нет, конечно. Пойдём.", text);
        wait(1.1f);
        Assert.Equal(1f, holderOf("Юля").localScale.x);
        readUntil("Мы вышли на улицу вместе.");
        Assert.Contains("CGPanelB [Chibi_Bolshaya_Medveditsa_1]", screen);
        // The CG comes with its grey panel at alpha 0.78, checked to two decimals.
        Assert.Equal(0.78f, dialogue.CGGreyPanel.GetComponent<Image>().color.a, 2);
        readUntil("Юля убежала вперёд.");
        Assert.DoesNotContain("CGPanel", screen);
        Assert.DoesNotContain("Юля", dialogue.characterPanel.transform.GetChild(1).name + dialogue.characterPanel.transform.childCount);
        Assert.Null(Engine.Find("Юля"));
        click("ClickArea");
        // During the background change isBGPlaying holds, and the effect sound starts only after
        // about 1.2 s. Clicks leave nextLine unchanged until the Street background, the single
        // bgHolder child and the Evening music are in place.
        Assert.True(dialogue.isBGPlaying);
        Assert.False(SoundManager.instance.sfxSource.isPlaying);
        Assert.True(dialogue.charactersOnScene[dialogue.characters["Дед"]].GetComponent<Animator>().GetBool(Animator.StringToHash("ShakeHorizontally")));
        wait(1.2f);
        Assert.True(SoundManager.instance.sfxSource.isPlaying);
        int line = dialogue.nextLine;
        click("ClickArea");
        Assert.Equal(line, dialogue.nextLine);
        wait(2f);
        Assert.Contains("Background/Street(Clone) [Street]", screen);
        Assert.Equal(1, dialogue.bgHolder.childCount);
        Assert.Equal("Evening", SoundManager.instance.musicSource.clip.name);
        // Я keeps x = 213 after the scene change.
        Assert.Equal(213f, dialogue.charactersOnScene[dialogue.characters["Я"]].GetComponent<RectTransform>().anchoredPosition.x, 0);
    }

    [Fact]
    public void StepBackRestoresTheLineCharactersBackgroundMusicCgAndZoom()
    {
        newGame();
        readUntil("Доброе утро, внук.");
        click("BackButton");
        wait(3.5f);
        Assert.Equal("Юля убежала вперёд.", text);
        Assert.Contains("Background/Room(Clone) [Room]", screen);
        Assert.False(dialogue.characters["Дед"].onScene);
        // A scroll of 1 acts as one more step back.
        Assert.Equal("Music/Morning", dialogue.currentBGM);
        Input.Scroll(1f);
        Engine.Frame();
        wait(2f);
        Assert.Equal("Мы вышли на улицу вместе.", text);
        Assert.Contains("CGPanelB [Chibi_Bolshaya_Medveditsa_1]", screen);
        Assert.Contains("Characters/Юля/Holder/ImageB [грусть]", screen);
        click("BackButton");
        wait(2f);
        click("BackButton");
        wait(2f);
        Assert.Equal("Ты забыл, что обещал?", text);
        Assert.Equal(1.5f, holderOf("Юля").localScale.x);
    }

    [Fact]
    public void StepBackStopsBeforeLineSeven()
    {
        newGame();
        readUntil("Андрей, завтрак готов!");
        // Here back changes nothing: nextLine stays 5 and the text is unchanged.
        Assert.Equal(5, dialogue.nextLine);
        click("BackButton");
        wait(1f);
        Assert.Equal(5, dialogue.nextLine);
        Assert.Equal("Андрей, завтрак готов!", text);
    }

    [Fact]
    public void ADebugJumpShowsTheLineItNames()
    {
        newGame();
        click("Jump1");
        wait(2f);
        Assert.Equal("Не спи, а то опоздаем!", text);
        // Jump1 lands on its line, after which nextLine is 10.
        Assert.Equal(10, dialogue.nextLine);
    }

    [Fact]
    public void ParsingNumbersCharacterSlotsAndCarriesEmotionsForward()
    {
        boot();
        Commands.initializeRus();
        dialogue.parseFile("Text/Text1");
        // Parsing rewrites dialogue as name (emotion) *номер.N: text, where N is the character's
        // slot. Я is 0, Мама 1 and Юля 2, and Дед takes 2 after Юля is removed. An emotion set by
        // a sprite command carries onto that character's later lines, and every character ends
        // with onScene and stay false.
        Assert.Equal("Я () *номер.0: Пора вставать.", dialogue.parsedText[3]);
        Assert.Equal("Мама () *номер.1: Андрей, завтрак готов!", dialogue.parsedText[5]);
        Assert.Equal("!спрайт.Юля.улыбка *номер.2", dialogue.parsedText[7]);
        Assert.Equal("Юля (улыбка) *номер.2: Привет! Я зашла за тобой.", dialogue.parsedText[8]);
        Assert.Equal("Я (удивление) *номер.0: Нет, конечно. Пойдём.", dialogue.parsedText[16]);
        Assert.Equal("!убрать.Юля *номер.2", dialogue.parsedText[21]);
        Assert.Equal("Дед () *номер.2: Доброе утро, внук.", dialogue.parsedText[27]);
        Assert.All(dialogue.characters.Values, c => Assert.False(c.onScene || c.stay));
    }
}

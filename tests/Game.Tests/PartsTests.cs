/*
 * Tests smaller pieces one at a time: hover fonts and sound, collider-shaped buttons, a raycast
 * blocker, the dummy trash, character placement, music fades and looping, and phone swipes. The
 * nested Counter lets the blocker test see whether pointer events reached a parent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PartsTests : Play
{
    /// <summary>
    /// Counts every click and enter in one field, so a single number shows whether any pointer
    /// event got through.
    /// </summary>
    class Counter : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
    {
        public int events;
        public void OnPointerClick(PointerEventData eventData) { events++; }
        public void OnPointerEnter(PointerEventData eventData) { events++; }
    }

    [Fact]
    public void MenuButtonsSwitchToTheHoverFontAndBackAndPlayTheHoverSound()
    {
        boot();
        TMPro.TextMeshProUGUI label = find("Gallery").GetComponent<TMPro.TextMeshProUGUI>();
        Assert.DoesNotContain("SFX plays", screen);
        Engine.Enter(find("Gallery"));
        Assert.Equal("Hover", label.font.name);
        Assert.Contains("SFX plays MouseOver (1)", screen);
        Engine.Exit(find("Gallery"));
        Assert.Equal("Regular", label.font.name);
        Engine.Enter(find("Gallery"));
        // Switching the label off and on while it is still hovered puts it back on the regular
        // font.
        label.gameObject.SetActive(false);
        label.gameObject.SetActive(true);
        Assert.Equal("Regular", label.font.name);
    }

    [Fact]
    public void AShapedButtonTakesOnlyClicksInsideItsCollider()
    {
        boot();
        // The point 1150,200 lies outside the Exit collider and is refused, so nothing quits. The
        // point 1070,220 is inside and quits after one frame.
        Assert.False(Engine.Click(find("Exit"), new Vector2(1150, 200)));
        Engine.Frame();
        Assert.False(Engine.hasQuit);
        Assert.True(Engine.Click(find("Exit"), new Vector2(1070, 220)));
        Engine.Frame();
        Assert.True(Engine.hasQuit);
    }

    [Fact]
    public void ABlockerKeepsPointerEventsFromItsParent()
    {
        GameObject parent = new GameObject("Parent");
        Counter counter = parent.AddComponent<Counter>();
        GameObject child = new GameObject("Child");
        child.transform.SetParent(parent.transform);
        // Without a blocker, the click bubbles to the parent's Counter and gives 1 event. With
        // BlockRaycast, click and enter are still reported handled, but the count stays at 1.
        Engine.Click(child);
        Assert.Equal(1, counter.events);
        child.AddComponent<BlockRaycast>();
        Assert.True(Engine.Click(child));
        Assert.True(Engine.Enter(child));
        Assert.Equal(1, counter.events);
    }

    [Fact]
    public void DummiesInTheTrashAreDestroyedAtTheNextFixedStep()
    {
        boot();
        Transform trash = find("DummyTrash").transform;
        new GameObject().transform.SetParent(trash);
        new GameObject().transform.SetParent(trash);
        Engine.Frame();
        Assert.Equal(0, trash.childCount);
    }

    [Fact]
    public void CharactersAreLaidOutAndACountOffTheChildrenThrows()
    {
        newGame();
        readUntil("Привет! Я зашла за тобой.");
        RectTransform me = (RectTransform)dialogue.charactersOnScene[dialogue.characters["Я"]].transform;
        RectTransform julia = (RectTransform)dialogue.charactersOnScene[dialogue.characters["Юля"]].transform;
        // Each slot has a fixed placement: Я at 213,-486 with sorting order 10, and Юля at 1500,0
        // scaled 1.15.
        Assert.Equal(new Vector2(213, -486), me.anchoredPosition);
        Assert.Equal(10, me.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(new Vector2(1500, 0), julia.anchoredPosition);
        Assert.Equal(1.15f, julia.localScale.x);
        // Дед asked for with злость shows нейтрал after the animation. Setting the count to 2 when
        // it does not match the children throws InvalidOperationException.
        dialogue.createCharacterOnScene("Дед", "злость");
        wait(1.1f);
        Assert.Contains("Characters/Дед/Holder/ImageB [нейтрал]", screen);
        Assert.Throws<InvalidOperationException>(() => CharacterManager.instance.numberOfCharactersOnScene = 2);
    }

    [Fact]
    public void MusicFadesBetweenTracksStopsAndPlaysAgainAfterItEnds()
    {
        boot();
        AudioSource music = SoundManager.instance.musicSource;
        // playBGM first fades the old track down (0.4 to 0.6 at 1 s), switches the clip by about 2
        // s, and reaches the new vBGM of 0.6 about 2 s later. The finished track is silent for a
        // while and then plays again. After stopBGM it stays stopped.
        wait(2.1f);
        Assert.Equal(1f, music.volume);
        Settings.instance().vBGM = 0.6f;
        SoundManager.instance.playBGM("Music/Morning");
        wait(1f);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Assert.Equal("SailAwaycut", music.clip.name);
        wait(1.1f);
        Assert.Equal("Morning", music.clip.name);
        wait(2f);
        Assert.Equal(0.6f, music.volume);
        wait(8f);
        Assert.False(music.isPlaying);
        wait(3.1f);
        Assert.True(music.isPlaying);
        SoundManager.instance.stopBGM();
        wait(2.1f);
        Assert.False(music.isPlaying);
        wait(9f);
        Assert.False(music.isPlaying);
        // Stopped music leaves effects working, so clicking Gallery still plays a sound.
        click("Gallery");
        Assert.True(SoundManager.instance.sfxSource.isPlaying);
    }

    /// <summary>
    /// One touch starts at 500,500 and ends offset by dx,dy, with one frame per phase.
    /// </summary>
    static void swipe(float dx, float dy)
    {
        Input.SetTouch(TouchPhase.Began, new Vector2(500, 500));
        Engine.Frame();
        Input.SetTouch(TouchPhase.Ended, new Vector2(500 + dx, 500 + dy));
        Engine.Frame();
    }

    [Fact]
    public void SwipesOnAPhoneHideTheTextStepBackAndOpenTheOptions()
    {
        Application.platform = RuntimePlatform.Android;
        newGame();
        readUntil("Привет! Я зашла за тобой.");
        // The 49-pixel swipes are too short to act. A 120-pixel swipe right hides the text panel,
        // a left swipe steps back to an earlier line, and an upward swipe opens the options.
        swipe(49, 49);
        swipe(-49, 0);
        Assert.True(dialogue.outputPanel.activeSelf);
        Assert.Equal(8, dialogue.nextLine);
        swipe(120, 10);
        Assert.False(dialogue.outputPanel.activeSelf);
        swipe(120, 10);
        swipe(-120, 10);
        wait(2f);
        Assert.Equal("Уже иду!", text);
        swipe(0, 120);
        Assert.NotNull(Engine.Find("OptionsBack"));
    }
}

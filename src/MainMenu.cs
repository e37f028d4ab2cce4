/*
 * Main menu: sets the button labels for the current language, plays the menu music, and opens the
 * other windows on click. Each button except exit first shows a blocking panel for 1.5 seconds.
 * Starting a game shows the black screen, waits, hides the menu, starts the new game, then fades
 * the black screen out and disables the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour,IPointerClickHandler
{

    public GameObject blackScreenPanel;
    public CanvasGroup group;
    public GameObject blockPanel;

    public TextMeshProUGUI newGameText;
    public TextMeshProUGUI loadText;
    public TextMeshProUGUI galleryText;
    public TextMeshProUGUI creditsText;
    public TextMeshProUGUI settingText;
    public TextMeshProUGUI exitText;


    void OnEnable()
    {
        // The labels and music are set again every time the menu is enabled.
        changeLang();
        SoundManager.instance.playBGM("Music/SailAwaycut");
    }
    public void changeLang()
    {
        if (Settings.instance().currentLanguage == Settings.lang.ru)
        {
            newGameText.text = "НОВАЯ ИГРА";
            loadText.text = "ЗАГРУЗИТЬ";
            galleryText.text = "ГАЛЕРЕЯ";
            creditsText.text = "АВТОРЫ";
            settingText.text = "НАСТРОЙКИ";
            exitText.text = "ВЫХОД";
        }
        else
        {
            newGameText.text = "NEW GAME";
            loadText.text = "LOAD GAME";
            galleryText.text = "GALLERY";
            creditsText.text = "CREDITS";
            settingText.text = "SETTINGS";
            exitText.text = "EXIT";
        }
    }

    /// <summary>
    /// Invoke finds unblock by its name as a string, so renaming that method would leave the panel
    /// shown.
    /// </summary>
    void block()
    {
        blockPanel.SetActive(true);
        Invoke("unblock", 1.5f);
    }
    void unblock()
    {
        blockPanel.SetActive(false);
    }
    public void startButtonClick()
    {
        // showBlackScreen must come first; hideBlackScreen only starts the coroutine, which waits
        // before fading.
        block();
        showBlackScreen();
        hideBlackScreen();
    }
    public void loadButtonClick()
    {
        block();
        SaveLoadManager.instance.showLoadWindow();
    }
    public void galleryButtonClick()
    {
        block();
        GalleryCanvas.instance.openGallery();
    }
    public void creditsButtonClick()
    {
        block();
        CreditsCanvas.instance.showCredits();
    }

    public void settingsButtonClick()
    {
        block();
        OptionsManager.instance.gameObject.SetActive(true);
    }

    public void exitButtonClick()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }

    public void showBlackScreen()
    {
        blackScreenPanel.SetActive(true);
    }
    public void hideBlackScreen()
    {
        StartCoroutine(fadeOutImage(blackScreenPanel.GetComponent<Image>(), 2f));
    }

    /// <summary>
    /// The image stays fully opaque for 2.5 seconds: 1 second before the new game starts, then 1.5
    /// more. After that the alpha falls from 1 to 0 over time seconds.
    /// </summary>
    IEnumerator fadeOutImage(Image image, float time = 2f)
    {
        yield return new WaitForSeconds(1f);
        // Alpha 0 hides the menu buttons behind the black screen while the game starts.
        group.alpha = 0f;
        DialogueManager.instance.StartNewGame();
        yield return new WaitForSeconds(1.5f);
        var startTime = Time.time;
        var t = 0f;
        while (t < 1)
        {
            // With time 2, after 1 second t is 0.5 and SmoothStep(1, 0, 0.5) gives alpha 0.5; the
            // loop ends on the first frame where t reaches 1.
            t = (Time.time - startTime) / time;
            image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.SmoothStep(1f, 0, t));
            yield return null;
        }
        image.gameObject.SetActive(false);
        // Alpha is restored to 1 so the next showBlackScreen starts opaque.
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        // This coroutine runs on this object, so this line must stay last: disabling the object
        // stops its coroutines.
        this.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

}

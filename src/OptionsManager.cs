/*
 * Runs the options panel as one persistent object that starts hidden until other code shows it.
 * Each time it is enabled it copies volumes and text speed from Settings into the sliders and
 * relabels the controls in Russian or English. Before a game starts it offers a language choice;
 * during a game it offers a return to the main menu instead. Handlers write back into Settings and
 * pass the change on to SoundManager, GlobalManager, DialogueManager or the modal panel, and
 * closing hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

using TMPro;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class OptionsManager : MonoBehaviour
{
    // Базовые элементы
    public static OptionsManager instance = null;

    // Ползунки настроек
    public Slider musicScroll;
    public Slider sfxScroll;
    public Slider textScroll;

    // Кнопки языка и полноэкранности
    public GameObject fullScreenButton;
    public GameObject ruButton;
    public GameObject enButton;

    // Кнопки сейва и лоада
    public TextMeshProUGUI saveButton;
    public TextMeshProUGUI loadButton;

    // Текст настроек
    public TextMeshProUGUI screenText;
    public TextMeshProUGUI musicText;
    public TextMeshProUGUI sfxText;
    public TextMeshProUGUI textText;
    public TextMeshProUGUI langText;
    public TextMeshProUGUI backText;
    public TextMeshProUGUI returnToMenuText;


    // Панель для выводы сообщения ок или отмена
    public ModalPanel modalPanel;


    /// <summary>
    /// Keeps the first instance in the static field and destroys later copies, then deactivates the
    /// panel so it stays hidden until activated elsewhere.
    /// </summary>
    void Awake()
    {
        // делаем одиночкой
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        // не уничтожать при смене сцены
        DontDestroyOnLoad(gameObject);


        // Mobile builds hide the screen-mode controls; other platforms hide save and load, which
        // OnEnable never shows again off mobile.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            screenText.gameObject.SetActive(false);
            fullScreenButton.SetActive(false);
        }
        else
        {
            saveButton.gameObject.SetActive(false);
            loadButton.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }


    /// <summary>
    /// Awake deactivates the object, so Start runs only when the panel is first shown, and the
    /// layout is first fitted then.
    /// </summary>
    void Start ()
    {
        calculateScreen();
        // Taken here, after every Awake, so the modal panel's singleton is already set.
        if (modalPanel == null)
            modalPanel = ModalPanel.instance;
    }


    /// <summary>
    /// Update runs only while the panel is active, so Cancel closes it only when it is open.
    /// </summary>
    void Update()
    {
        if (Input.GetButtonDown("Cancel"))
            closeButtonClick();
    }


    //                  ОСНОВНЫЕ КНОПКИ МЕНЮ
    private void OnEnable()
    {
        // Runs on every activation and is also called by setRu and setEn, so every label is
        // rebuilt whenever the language changes.
        musicScroll.value = Settings.instance().vBGM;
        sfxScroll.value = Settings.instance().vSFX;
        textScroll.value = Settings.instance().textSpeed;

        
        if(DialogueManager.instance.isGameStarted)
        {
            langText.gameObject.SetActive(false);
            ruButton.SetActive(false);
            enButton.SetActive(false);

            returnToMenuText.gameObject.SetActive(true);
        }
        else
        {
            langText.gameObject.SetActive(true);
            ruButton.SetActive(true);
            enButton.SetActive(true);

            returnToMenuText.gameObject.SetActive(false);
        }
        

        // Текст настроек
        if (Settings.instance().currentLanguage == Settings.lang.ru)
        {
            screenText.text = "Экран";
            musicText.text = "Музыка";
            sfxText.text = "Звуки";
            textText.text = "Текст";
            langText.text = "Язык";
            backText.text = "НАЗАД";
            returnToMenuText.text = "ГЛАВНОЕ МЕНЮ";
        }
        else
        {
            screenText.text = "Screen";
            musicText.text = "Music";
            sfxText.text = "SFX";
            textText.text = "Text";
            langText.text = "Lang";
            backText.text = "BACK";
            returnToMenuText.text = "MAIN MENU";
        }

        // The button names the mode it switches to, so in fullscreen it shows the windowed label.
        if (Screen.fullScreen)
            fullScreenButton.GetComponent<TextMeshProUGUI>().text = Settings.instance().currentLanguage == Settings.lang.en ? "WINDOWED" : "ОКОННЫЙ";
        else
            fullScreenButton.GetComponent<TextMeshProUGUI>().text = Settings.instance().currentLanguage == Settings.lang.en ? "FULLSCREEN" : "ПОЛНОЭКРАННЫЙ";

        
        // Параметры в главном меню
        DialogueManager.instance.mainMenuPanel.GetComponent<MainMenu>().changeLang();

        
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(DialogueManager.instance.isGameStarted)
            {
                saveButton.gameObject.SetActive(true);
                loadButton.gameObject.SetActive(true);

                saveButton.text = Settings.instance().currentLanguage == Settings.lang.en ? "SAVE" : "СОХР";
                loadButton.text = Settings.instance().currentLanguage == Settings.lang.en ? "LOAD" : "ЗАГР";

            }
            else
            {
                saveButton.gameObject.SetActive(false);
                loadButton.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Compares the screen with a 16:9 ratio and lets the tighter dimension drive the layout.
    /// </summary>
    public void calculateScreen()
    {
        // 1920x1080 gives 1080 × 1.777777 ≈ 1919.9992, just under 1920, so exact 16:9 takes the
        // wide branch; 1024x768 gives about 1365, over 1024, so it takes the narrow one.
        if(Screen.height * 1.777777f < Screen.width)
        {
            GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
        }
        else
        {
            GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0.0f;
        }
    }


    // настройки музыки
    public void musicChange(float value)
    {
        // Stores the value and applies it to the playing source at once, so the change is heard
        // immediately.
        Settings.instance().vBGM = value;
        SoundManager.instance.musicSource.volume = value;
    }

    // настройки звука
    public void sfxChange(float value)
    {
        Settings.instance().vSFX = value;
        SoundManager.instance.sfxSource.volume = value;
    }

    public void textSpeedChange(float value)
    {
        Settings.instance().textSpeed = value;
    }

    // смена размера экрана назад
    public void changeScreen()
    {
        // Branches on the current Screen.fullScreen state; each setter relabels the button before
        // asking GlobalManager to switch.
        if (Screen.fullScreen)
            setWindowedScreen();
        else
            setFullScreen();
    }


    public void setFullScreen()
    {
        fullScreenButton.GetComponent<TextMeshProUGUI>().text = Settings.instance().currentLanguage == Settings.lang.en ? "WINDOWED" : "ОКОННЫЙ";
        GlobalManager.instance.setFullScreen();
    }

    public void setWindowedScreen()
    {
        fullScreenButton.GetComponent<TextMeshProUGUI>().text = Settings.instance().currentLanguage == Settings.lang.en ? "FULLSCREEN" : "ПОЛНОЭКРАННЫЙ";
        GlobalManager.instance.setWindowed();
    }

    // смена языка
    public void setRu()
    {
        Settings.instance().currentLanguage = Settings.lang.ru;
        // Reruns the enable routine so this panel and the main menu are relabelled in the new
        // language.
        OnEnable();
    }

    public void setEn()
    {
        Settings.instance().currentLanguage = Settings.lang.en;
        OnEnable();
    }

    public void returnToMenuButtonClick()
    {
        ModalPanelDetails mpd = new ModalPanelDetails();
        mpd.question = (Settings.instance().currentLanguage == Settings.lang.en ? 
            "Return to main menu?" : 
            "Вернуться в главное меню?");

        mpd.buttonYesDetails = new EventButtonDetails();
        // Only a yes action is set; the modal panel receives the question and this handler.
        mpd.buttonYesDetails.action = delegate
        {
            reloadGame();
        };

        modalPanel.NewChoice(mpd);
    }

    public void saveButtonClick()
    {
        // Closing first re-enables dialogue actions during a game before the save is handed over.
        closeButtonClick();
        DialogueManager.instance.saveButtonClick();
    }
    public void loadButtonClick()
    {
        closeButtonClick();
        DialogueManager.instance.loadButtonClick();
    }

    // перезагрузить тек сцену в основное меню
    public void reloadGame()
    {
        // The panel survives the scene load because of DontDestroyOnLoad, so it must still be
        // hidden after the load is requested.
        SceneManager.LoadScene("GameScene");
        closeButtonClick();
    }

    // закрыть настройки
    public void closeButtonClick()
    {
        // Actions are re-enabled only during a game; before one starts the flag is left unchanged.
        if(DialogueManager.instance.isGameStarted)
            DialogueManager.instance.isActionAllowed = true;

        gameObject.SetActive(false);
    }

    // создатели
    public void creditsButtonClick()
    {
        CreditsCanvas.instance.showCredits();
    }

    // выйти из игры
    public void exitButtonClick()
    {
        exitGame();
    }

    private void exitGame()
    {
        Settings.instance().saveSettings();

        // Settings are saved first; in the editor the process is not killed, so there the exit
        // only saves.
        if (!Application.isEditor)
            System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

}

/// <summary>
/// Serializable record of the state a save holds: shown text and speaker, characters by key,
/// current BGM, BG and CG names, next line index, current screenshot bytes and language.
/// </summary>
[System.Serializable]
class saveInfoHolder 
{
    public string outputText;
    public string outputChar;

    public Dictionary<string, Character> characters;

    // Track the current assets
    public string currentBGM;
    public string currentBG;
    public string currentCG;
    public int nextLine;
    public string currentTextLine;

    public byte[] currentScreenShot;
    public string language;

    public int testValue;
}

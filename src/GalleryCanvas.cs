/*
 * Persistent singleton canvas for the gallery: Awake keeps the first instance and hides its panel,
 * and openGallery shows the panel again. The title and back-button texts follow the current
 * language, and calculateScreen picks the scaling axis from the screen shape. showCG passes a
 * sprite on to the fullscreen viewer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GalleryCanvas : MonoBehaviour
{
    public static GalleryCanvas instance = null;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI backButtonText;
    public GameObject panel;
    public FullscreenCG fsCG;

    private void Awake()
    {
        // A second copy destroys its own GameObject, so only the first instance stays.
        if (instance == null) instance = this;
        else if (instance != this) Destroy(gameObject);

        DontDestroyOnLoad(gameObject);
        // Hides the panel so the gallery starts closed until openGallery is called.
        close();
    }

    void OnEnable()
    {
        // Any language other than Russian gets the English texts.
        titleText.text = (Settings.instance().currentLanguage == Settings.lang.ru)? "ГАЛЕРЕЯ" : "GALLERY";
        backButtonText.text = (Settings.instance().currentLanguage == Settings.lang.ru) ? "НАЗАД" : "BACK";
        calculateScreen();
    }

    #region updateFrame
    // Update is called once per frame
    void Update()
    {

    }
    #endregion
    public void showCG(Sprite sprite)
    {
        // The viewer object is activated before showCG is called on it.
        fsCG.gameObject.SetActive(true);
        fsCG.showCG(sprite);
    }
    public void calculateScreen()
    {
        // 1.777777 is a little under 16/9: at 1920x1080, 1080*1.777777 is about 1919.999, which is
        // below 1920, so an exact 16:9 screen takes the height-controlled branch.
        if (Screen.height * 1.777777f < Screen.width)
        {
            GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            // matchWidthOrHeight 1 scales by height, and 0 below scales by width.
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
        else
        {
            GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
    }

    /// <summary>
    /// Refreshes the texts and layout again because this only turns on the panel and does not
    /// re-enable the canvas, so OnEnable does not run.
    /// </summary>
    public void openGallery()
    {
        panel.SetActive(true);
        titleText.text = (Settings.instance().currentLanguage == Settings.lang.ru) ? "ГАЛЕРЕЯ" : "GALLERY";
        backButtonText.text = (Settings.instance().currentLanguage == Settings.lang.ru) ? "НАЗАД" : "BACK";
        calculateScreen();
    }
    public void close()
    {
        panel.SetActive(false);
    }
}

using UnityEngine;

/// <summary>
/// Lays out every canvas again when the window changes size, and switches the screen mode.
/// </summary>
public class GlobalManager : MonoBehaviour
{
    public static GlobalManager instance = null;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GetComponent<ResizeCheck>().startCheck();
    }

    public void calculateAllScreens()
    {
        DialogueManager.instance.calculateScreen();
        OptionsManager.instance.calculateScreen();
        GalleryCanvas.instance.calculateScreen();
    }

    public void setFullScreen()
    {
        Screen.fullScreen = true;
    }

    public void setWindowed()
    {
        Screen.fullScreen = false;
    }
}

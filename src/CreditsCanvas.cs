using UnityEngine;

/// <summary>
/// The credits shown from the main menu, the in-game credits at their fixed line and the final
/// screen at the end of the script.
/// </summary>
public class CreditsCanvas : MonoBehaviour
{
    public static CreditsCanvas instance = null;

    public bool introFinished = true;

    public GameObject creditsPanel;
    public GameObject ingameCreditsPanel;
    public GameObject finalPanel;

    private void Awake()
    {
        instance = this;
    }

    public void showCredits()
    {
        creditsPanel.SetActive(true);
    }

    public void showIngameCredits()
    {
        introFinished = false;
        ingameCreditsPanel.SetActive(true);
    }

    public void showFinal()
    {
        finalPanel.SetActive(true);
    }

    public void closePanel()
    {
        creditsPanel.SetActive(false);
        ingameCreditsPanel.SetActive(false);
        finalPanel.SetActive(false);
        if (introFinished)
        {
            DialogueManager.instance.isCreditsRolling = false;
        }
    }
}

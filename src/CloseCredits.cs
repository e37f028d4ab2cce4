/*
 * Three button hooks: one closes the credits panel, one forces DialogueManager to process a line,
 * and one reloads the game through OptionsManager.
 */
using UnityEngine;

public class CloseCredits : MonoBehaviour
{
    public void close()
    {
        // Set before closePanel so the flag is already true while the panel closes.
        CreditsCanvas.instance.introFinished = true;
        CreditsCanvas.instance.closePanel();
    }

    public void forceClick()
    {
        DialogueManager.instance.processLine(true);
    }

    public void final()
    {
        OptionsManager.instance.reloadGame();
    }
}

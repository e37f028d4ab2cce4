/*
 * Once startCheck is called, checks the screen size every 0.3 seconds and calls
 * GlobalManager.calculateAllScreens whenever the width or height differs from the last size seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResizeCheck : MonoBehaviour
{
    int lastWidth, lastHeight;
    bool stay = true;
    /// <summary>
    /// Every call starts one more polling loop.
    /// </summary>
    public void startCheck()
    {
        StartCoroutine(check_for_resize());
    }

    IEnumerator check_for_resize()
    {
        // The size at start is the baseline, so the first check only reacts to a real change.
        lastWidth = Screen.width;
        lastHeight = Screen.height;

        while (stay)
        {
            if (lastWidth != Screen.width || lastHeight != Screen.height)
            {
                GlobalManager.instance.calculateAllScreens();

                // The new size is stored only after recalculating, so each change triggers one
                // recalculation.
                lastWidth = Screen.width;
                lastHeight = Screen.height;
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void OnDestroy()
    {
        // Clearing stay ends the loop at its next check.
        stay = false;
    }
}
